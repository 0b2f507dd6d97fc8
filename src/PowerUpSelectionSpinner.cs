/*
 * Runs a timed power-up wheel: Initialise picks a weight row and starts a spin, Update turns the
 * wheel until the timer crosses zero, then Land draws the result and shows the buttons. Spin
 * again, after a rewarded video, zeroes the landed weight and spins again. Use passes the landed
 * segment's type to the stored callback.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The power-up wheel: it spins for the settings' randomTime and stops on a power-up drawn by the
/// weights of the settings' probability row for the number of uses so far. Spin again (for a
/// video) takes the landed power-up out of the draw; use hands the landed one to the caller.
/// </summary>
public class PowerUpSelectionSpinner : PowerUpSelection
{
    private const float SPIN_SPEED = 720f;
    private const string AD_LOCATION = "PowerUpSelectionSpinner";

    [SerializeField]
    private List<PowerUpMenuItem> m_segments = null;
    [SerializeField]
    private Transform m_wheel = null;
    [SerializeField]
    private GameObject m_spinAgainButton = null;

    private System.Action<GameManager.PowerUpType> m_selectedCallback;
    private float[] m_weights;
    private float m_spinTimeLeft;
    private int m_landed = -1;

    public override void Initialise(System.Action<GameManager.PowerUpType> selectedAction, System.Action cancelAction)
    {
        m_selectedCallback = selectedAction;
        PlinkoServerObject.PlinkoGameSettings.PowerUpSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings().powerUpSettings;
        // Clamps the use count to the last row, so with three rows, five uses reads row 2.
        int row = Mathf.Min(SaveDataManager.GetInt("power_up_num_uses", 0), settings.probabilities.Length - 1);
        // ToArray copies the row, so zeroing weights later leaves the settings untouched.
        m_weights = settings.probabilities[row].turnProbabilities.ToArray();
        Spin();
    }

    private void Spin()
    {
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
        ShowConfirmOrSpinAgainButtons(false);
        m_spinTimeLeft = PlinkoGameSettingsManager.Instance.GetGameSettings().powerUpSettings.randomTime;
    }

    protected override void Update()
    {
        base.Update();
        // A non-positive timer means idle, so Land runs only on the frame the timer crosses zero.
        if (m_spinTimeLeft <= 0f)
        {
            return;
        }
        m_spinTimeLeft -= Time.deltaTime;
        // Speed scales with the time left: 2s left turns 1440°/s, and the 0.1 floor keeps the last
        // frames at 72°/s or more.
        m_wheel.Rotate(new Vector3(0f, 0f, -SPIN_SPEED * Mathf.Max(m_spinTimeLeft, 0.1f) * Time.deltaTime));
        if (m_spinTimeLeft <= 0f)
        {
            Land();
        }
    }

    /// <summary>
    /// A weighted draw over the segments whose weight is still above zero.
    /// </summary>
    private void Land()
    {
        float total = 0f;
        for (int i = 0; i < m_segments.Count && i < m_weights.Length; i++)
        {
            total += m_weights[i];
        }
        float draw = Random.value * total;
        for (int i = 0; i < m_segments.Count && i < m_weights.Length; i++)
        {
            // Zero weights are skipped so a removed segment is never chosen; weights [2,0,1] with
            // draw 2.5 leave 0.5 after index 0, then go to -0.5 at index 2.
            if (m_weights[i] > 0f && (draw -= m_weights[i]) <= 0f)
            {
                m_landed = i;
                break;
            }
        }
        // Snaps the wheel to the landed segment: with six segments, index 2 sits at -120°.
        m_wheel.localRotation = Quaternion.Euler(0f, 0f, -360f * m_landed / m_segments.Count);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.POWERUP_SPINNER_SELECTED, AudioManager.CHANNEL_SFX);
        // Spin again is offered only while more than one weight is still above zero.
        m_spinAgainButton.SetActive(m_weights.Count(w => w > 0f) > 1);
        ShowConfirmOrSpinAgainButtons(true);
    }

    public override void OnSpinAgainPressed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
            return;
        }
        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(result =>
        {
            if (result == AdsManager.VideoResult.FailedNoInternet)
            {
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
                return;
            }
            base.OnSpinAgainPressed();
            // Zeroing must come before Spin so the next Land cannot draw the same segment.
            m_weights[m_landed] = 0f;
            Spin();
        }, AD_LOCATION);
    }

    public override void OnUsePowerupPressed()
    {
        base.OnUsePowerupPressed();
        // Relies on Land having set m_landed.
        GameManager.PowerUpType type = m_segments[m_landed].GetItemType();
        m_selectedCallback(type);
        Dispatcher.SendEvent("powerup_used", "id", type.ToString().ToLower());
    }
}
