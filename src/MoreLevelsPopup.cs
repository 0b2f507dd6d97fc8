/*
 * Closes the popup by destroying its own game object when pressed.
 */
using Core.Utils;
using UnityEngine;

public class MoreLevelsPopup : MonoBehaviour
{
    public void OnPressed()
    {
        Destroy(gameObject);
    }
}
