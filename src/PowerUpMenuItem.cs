/*
 * Holds the power-up type a selection button stands for, set in the inspector.
 */
using UnityEngine;

public class PowerUpMenuItem : MonoBehaviour {

    #region Variables

    [SerializeField]
    private GameManager.PowerUpType m_type;

    #endregion


    #region Methods
    
    public GameManager.PowerUpType GetItemType()
    {
        return m_type;
    }

    #endregion
}
