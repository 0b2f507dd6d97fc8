/*
 * Shows and hides first-time tutorial overlays as a scene-wide singleton. Each overlay kind has a
 * prefab field and a field holding the live instance. A Create method instantiates its prefab
 * under the game canvas only while no instance is held, and its Remove method destroys that
 * instance and clears the field. RemoveFTUES and IsFTUEShowing act on five of the six kinds
 * together.
 */
using Core.Analytics;
using Core.Utils;
using UnityEngine;

public class FTUEManager : MonoSingleton<FTUEManager>
{
    /// <summary>
    /// Prefabs assigned in the Inspector; the Create methods copy them and never change them.
    /// </summary>
    [SerializeField]
    private GameObject m_pegFTUEGO = null;
    [SerializeField]
    private GameObject m_bucketFTUEGO = null;
    [SerializeField]
    private GameObject m_challengeFTUEGO = null;
    [SerializeField]
    private GameObject m_powerUpFTUEGO = null;
    [SerializeField]
    private GameObject m_powerUpHandFTUEGO = null;
    [SerializeField]
    private GameObject m_powerUpTypeFTUEGO = null;

    /// <summary>
    /// Live overlay instances; null means that overlay is not on screen.
    /// </summary>
    private PegFTUE m_pegFTUE = null;
    private BasketFTUE m_bucketFTUE = null;
    private ChallengeFTUE m_challengeFTUE = null;
    private PowerUpFTUE m_powerUpFTUE = null;
    private FTUEPowerUpHand m_powerUpHandFTUE = null;
    private PowerUpDescriptionFTUE m_powerUpTypeFTUE = null;

    /// <summary>
    /// No setup is done here, so the prefab fields are read only when a Create method runs.
    /// </summary>
    protected override void Init()
    {
    }

    public void CreatePegFTUE(PegSpawner.TypeOfPegs peg)
    {
        // Unity's overloaded == also treats a destroyed instance as null, so an overlay destroyed
        // elsewhere is created again on the next call, while a live one is never duplicated.
        if (m_pegFTUE == null)
        {
            // Parenting to the canvas transform puts the overlay inside the game's UI canvas.
            var pegFTUE = Instantiate(m_pegFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_pegFTUE = pegFTUE.GetComponent<PegFTUE>();
            // Passes the peg type on so the overlay can set itself up for it.
            m_pegFTUE.Init(peg);
        }
    }

    public void RemovePegFTUE()
    {
        // A UnityEngine.Object converts to false when it is null or already destroyed, so a second
        // Remove call does nothing.
        if (m_pegFTUE)
        {
            Destroy(m_pegFTUE.gameObject);
            // Clearing the field lets a later Create call make a fresh overlay.
            m_pegFTUE = null;
        }
    }

    public void CreatePowerUpDescFTUE(GameManager.PowerUpType powerUp)
    {
        if (m_powerUpTypeFTUE == null)
        {
            var powerUpTypeFTUE = Instantiate(m_powerUpTypeFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_powerUpTypeFTUE = powerUpTypeFTUE.GetComponent<PowerUpDescriptionFTUE>();
            m_powerUpTypeFTUE.Init(powerUp);
        }
    }

    public void RemovePowerUpDescFTUE()
    {
        if (m_powerUpTypeFTUE)
        {
            Destroy(m_powerUpTypeFTUE.gameObject);
            m_powerUpTypeFTUE = null;
        }
    }

    public void CreatePowerUpFTUE()
    {
        if (m_powerUpFTUE == null)
        {
            var powerUpFTUE = Instantiate(m_powerUpFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_powerUpFTUE = powerUpFTUE.GetComponent<PowerUpFTUE>();
            m_powerUpFTUE.Init();
            // Sent only when an overlay is actually created, not on repeated calls while one is
            // shown.
            Dispatcher.SendEvent("powerup_ftue_popup");
        }
    }

    public void RemovePowerUpFTUE()
    {
        if (m_powerUpFTUE)
        {
            Destroy(m_powerUpFTUE.gameObject);
            m_powerUpFTUE = null;
        }
    }

    public void CreatePowerUpHandFTUE()
    {
        if (m_powerUpHandFTUE == null)
        {
            var powerUpHandFTUE = Instantiate(m_powerUpHandFTUEGO, GameManager.Instance.GetCanvasTransform());
            // Unlike the peg, description, power-up and challenge overlays, no Init call is made
            // on this component.
            m_powerUpHandFTUE = powerUpHandFTUE.GetComponent<FTUEPowerUpHand>();
        }
    }

    public void RemovePowerUpHandFTUE()
    {
        if (m_powerUpHandFTUE)
        {
            Destroy(m_powerUpHandFTUE.gameObject);
            m_powerUpHandFTUE = null;
        }
    }

    public void CreateBucketFTUE()
    {
        if (m_bucketFTUE == null)
        {
            var bucketFTUE = Instantiate(m_bucketFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_bucketFTUE = bucketFTUE.GetComponent<BasketFTUE>();
            Dispatcher.SendEvent("basket_ftue_popup");
        }
    }

    public void RemoveBucketFTUE()
    {
        if (m_bucketFTUE)
        {
            Destroy(m_bucketFTUE.gameObject);
            m_bucketFTUE = null;
        }
    }

    /// <summary>
    /// The power-up hand overlay is not removed here; only RemovePowerUpHandFTUE destroys it.
    /// </summary>
    public void RemoveFTUES()
    {
        RemoveBucketFTUE();
        RemovePegFTUE();
        RemoveChallengeFTUE();
        RemovePowerUpFTUE();
        RemovePowerUpDescFTUE();
    }

    public bool IsFTUEShowing()
    {
        // Uses Unity's bool conversion on each field, so destroyed overlays count as hidden; the
        // hand overlay is not checked.
        return m_pegFTUE || m_bucketFTUE || m_challengeFTUE || m_powerUpFTUE ||m_powerUpTypeFTUE;
    }

    public void CreateChallengeFTUE()
    {
        if (m_challengeFTUE == null)
        {
            var challengeFTUE = Instantiate(m_challengeFTUEGO, GameManager.Instance.GetCanvasTransform());
            m_challengeFTUE = challengeFTUE.GetComponent<ChallengeFTUE>();
            m_challengeFTUE.Init();
        }
    }

    public void RemoveChallengeFTUE()
    {
        if (m_challengeFTUE)
        {
            Destroy(m_challengeFTUE.gameObject);
            m_challengeFTUE = null;
        }
    }
}
