/*
 * Decides what follows the loading screen. A completed tutorial goes straight to the main menu.
 * Otherwise a spinner plays while levels and game settings are requested, at once if an
 * authenticated player exists or else on the NewPlayer event. Either a game-settings update or a
 * 3-second timeout leads to HandleRecievedGameSettings, which stops the pending timer before
 * starting the first-time level.
 */
using Core.Utils;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : UI.Screen
{
    [SerializeField]
    private UIAnimator m_loadingSpinngerAnim; 

    private const string TICKER_RIPPLE = "TickRipple";
    #region Unity Methods
    protected override void Start()
    {
        base.Start();
        if (!MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete())
        {
            m_loadingSpinngerAnim.PlayAnimation(TICKER_RIPPLE);
            Evrario.Utils.EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
            if (MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer())
            {
                MonoSingleton<LevelManager>.Instance.FetchLevels();
                PlinkoGameSettingsManager.Instance.GetGameSettings();
            }
            else
            {
                Evrario.Utils.EvrarioEvents.NewPlayer += HandleNewPlayer;
            }

            FTUECoroutine = TimeOut();
            StartCoroutine(FTUECoroutine);
        }
        else
        {
            ShowMenu();
        }
    }

    private const float WAIT_TIME = 3f;

    /// <summary>
    /// Holds the running timeout so HandleRecievedGameSettings can stop it; null once cleared.
    /// </summary>
    IEnumerator FTUECoroutine;

    private IEnumerator TimeOut()
    {
        yield return new WaitForSeconds(WAIT_TIME);
        HandleRecievedGameSettings();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removing a handler that was never added has no effect, so both removals are fine
        // whichever branch of Start ran.
        Evrario.Utils.EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
        Evrario.Utils.EvrarioEvents.NewPlayer -= HandleNewPlayer;
    }
    #endregion

    #region Event handling
    private void HandleRecievedGameSettings()
    {
        if (FTUECoroutine != null)
        {
            StopCoroutine(FTUECoroutine);
            FTUECoroutine = null;
        }

        ShowFTUE();
    }

    private void HandleNewPlayer(EvrarioObjects.Player player)
    {
        MonoSingleton<LevelManager>.Instance.FetchLevels();
        PlinkoGameSettingsManager.Instance.GetGameSettings();
    }
    #endregion

    #region State machine
    public void ShowMenu()
    {
        MonoSingleton<GameManager>.Instance.SetupForMainMenu();
    }

    public void ShowFTUE()
    {
        // The first-time level is set up in challenge or endless form from the same mode flag that
        // HomeMenu uses.
        var gmSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        MonoSingleton<GameManager>.Instance.InitFTUELevel(gmSettings.isChallengeMainGameMode);
    }
    #endregion
}
