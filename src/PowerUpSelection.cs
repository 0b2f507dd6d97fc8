/*
 * Base for power-up selection popups. Initialise is an empty hook that subclasses override to
 * receive the selected and cancel callbacks. Both button handlers only hide the confirm and
 * spin-again button group. The randomiser shows or hides that group through
 * ShowConfirmOrSpinAgainButtons and calls these base handlers from its overrides.
 */
using System;
using Core.Analytics;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for power up selection popups
/// </summary>
public class PowerUpSelection : PopupBase
{
    #region Variables

    [SerializeField]
    private GameObject m_confirmOrSpinAgainButtons = null;
    #endregion

    #region Methods

    /// <summary>
    /// Initialize the popup
    /// </summary>
    /// <param name="selectedAction"></param>
    /// <param name="cancelAction"></param>
    public virtual void Initialise(Action<GameManager.PowerUpType> selectedAction, Action cancelAction)
    { }

    #region Handle Button presses
    public virtual void OnSpinAgainPressed()
    {
        ShowConfirmOrSpinAgainButtons(false);
    }

    public virtual void OnUsePowerupPressed()
    {
        ShowConfirmOrSpinAgainButtons(false);
    }


    #endregion

    #region Handlers

    protected void ShowConfirmOrSpinAgainButtons(bool show)
    {
        m_confirmOrSpinAgainButtons.SetActive(show);
    }

    #endregion

    #endregion
}
