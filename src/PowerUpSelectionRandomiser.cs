/*
 * Picks one power-up by weighted chance while animating the search. Highlights jump between
 * buttons, and each highlight's end callback makes the next random pick. This continues until the
 * settings' randomTime, counted down in Update, has passed. A final pick then plays its Selected
 * animation numberOfHighlightAnimations times before the use and spin-again buttons appear. The
 * weights come from a settings row chosen by how many selection popups were opened earlier; they
 * are copied so spin-again can zero the current pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Audio;
using Core.Analytics;
using Newtonsoft.Json;
using Core.Ads;
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;


public class PowerUpSelectionRandomiser : PowerUpSelection
{
    #region Constants

    private const string DEFAULT_ANIM_NAME = "Default";
    private const string HIGHLIGHT_ANIM_NAME = "Highlight";
    private const string SELECTED_ANIM_NAME = "Selected";

    private const string SELECTION_SFX = "powerUpSelected";
    private const string RANDOM_SFX = "powerUpRandomSFX";
    
    /// <summary>
    /// Callback from Initialise, called with the chosen type when the player uses the pick.
    /// </summary>
    private System.Action<GameManager.PowerUpType> m_selectedCallback;

    [SerializeField]
    private List<GameObject> m_buttons = null;

    [SerializeField]
    private GameObject m_spinAgainButton = null;

    private GameObject m_currentRandPowerUp = null;
    /// <summary>
    /// Working copy of the weights, one per entry of m_buttons in the same order; spin-again zeroes
    /// entries in it.
    /// </summary>
    private float[] m_powerupProbabilities;
    /// <summary>
    /// Index of the current pick; ChoosePowerupAtRandom leaves this index out of the next draw, and
    /// -1 leaves nothing out.
    /// </summary>
    private int m_chosenPowerup;

    private bool m_stopSelecting = false;
    private int m_maxFlashTimes = 3;
    private float m_selecionTime = 3f;

    /// <summary>
    /// Options with positive weight counted in the last draw, excluding the previous pick; decides
    /// whether spin-again is offered.
    /// </summary>
    private int m_remainingOptionsCount;
    private const float ALPHA_VALUE = 0.2f;
    private const string AD_LOCATION = "PowerUpSelectionRandomiser";
    #endregion

    #region Methods

    /// <summary>
    /// Initialize the popup
    /// </summary>
    /// <param name="selectedAction"></param>
    /// <param name="cancelAction"></param>
    public override void Initialise(System.Action<GameManager.PowerUpType> selectedAction, System.Action cancelAction )
    {
        m_selectedCallback = selectedAction;

        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        var powerUpSetting = gameSettings.powerUpSettings;

        int numberOfUses = SaveDataManager.GetInt("power_up_num_uses", 0);
        int lengthOfProbabilities = powerUpSetting.probabilities.Length;
        // Row by earlier uses, clamped to the last row: with 3 rows, 0 uses picks row 0 and 5 uses
        // picks row 2.
        int row = Mathf.Min(numberOfUses, lengthOfProbabilities -1);

        float[] probabilities = powerUpSetting.probabilities[row].turnProbabilities;
        // Copied so zeroing a weight on spin-again leaves the settings arrays untouched.
        m_powerupProbabilities = new float[probabilities.Length];
        for (int i = 0; i < probabilities.Length; i++)
        {
            m_powerupProbabilities[i] = probabilities[i];
        }
           
        m_selecionTime = powerUpSetting.randomTime;
        m_maxFlashTimes = powerUpSetting.numberOfHighlightAnimations;

        StartRandomSelectionSequence();
    }

    private void StartRandomSelectionSequence( )
    {
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
        
        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        var powerUpSetting = gameSettings.powerUpSettings;

        // Reloaded on every run, so a spin-again restarts both the timer and the flash count that
        // OnSelectionFinished counts down.
        m_selecionTime = powerUpSetting.randomTime;
        m_maxFlashTimes = powerUpSetting.numberOfHighlightAnimations;

        ShowConfirmOrSpinAgainButtons(false);
        m_stopSelecting = false;
        StartHighlightAnim();
    }

    protected override void Update()
    {
        base.Update();
        if (m_selecionTime > 0)
        {
            m_selecionTime -= Time.deltaTime;
        }
        else {
            // Update keeps setting the flag every frame once time is up, so the reset in
            // StartHighlightAnim only lasts until the next frame.
            m_stopSelecting = true;
        }
    }

    private GameObject GetRandomButton() {
        return m_buttons[ChoosePowerupAtRandom()]; 
    }

    private void StartHighlightAnim(){
        ShowConfirmOrSpinAgainButtons(false);
        m_stopSelecting = false;         
        m_currentRandPowerUp = GetRandomButton();
        PlayHighlightAnim(m_currentRandPowerUp);
    }

    /// <summary>
    /// Called when highlight animation is finished
    /// </summary>
    private void OnAnimFinished () {
        StopHighlightingPowerup();
        // While time remains, each finished highlight starts another one, chaining through
        // PlayHighlightAnim's finish callback.
        if (!m_stopSelecting){
            StartHighlightAnim();
        }
        else{
            // With -1 no index is excluded, so the final pick may be any button with weight,
            // including the one just highlighted, and the remaining count covers all of them.
            m_chosenPowerup = -1;
            m_currentRandPowerUp = GetRandomButton();
            HandleTimerFinished();
        }
    }

    private void StopHighlightingPowerup()
    {
        if(m_currentRandPowerUp)
        {
            PlayDefaultAnim(m_currentRandPowerUp);
        }
    }
    
    private void HandleTimerFinished()
    {      
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.POWERUP_SPINNER_SELECTED, AudioManager.CHANNEL_SFX);

        PlayHighlightSelected(m_currentRandPowerUp);
        
    }

    #region Animator Methods

    public UIAnimator GetUIAnimator(GameObject go){
        return go.GetComponent<UIAnimator>();
    }

    public void PlayDefaultAnim(GameObject go){
        UIAnimator anim = go.GetComponent<UIAnimator>();
        anim.PlayAnimation(DEFAULT_ANIM_NAME);
    }

    public void PlayHighlightAnim(GameObject go){
        UIAnimator anim = go.GetComponent<UIAnimator>();
        anim.PlayAnimation(HIGHLIGHT_ANIM_NAME, OnAnimFinished);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.POWERUP_RANDOMISER_MOVE, AudioManager.CHANNEL_SFX);
    }

    public void PlayHighlightSelected(GameObject go){
        UIAnimator anim = go.GetComponent<UIAnimator>();
        anim.PlayAnimation(SELECTED_ANIM_NAME, OnSelectionFinished);
    }

    private void OnSelectionFinished()
    {
        // With numberOfHighlightAnimations 3, Selected plays once from HandleTimerFinished and
        // twice more here, then the buttons show.
        m_maxFlashTimes--;
        if (m_maxFlashTimes > 0)
        {
            PlayHighlightSelected(m_currentRandPowerUp);
        }
        else
        {
            // Spin-again is offered only if more than one option has weight: weights 0.5, 0.5, 0
            // give 2 and show it; after one is zeroed only 1 remains and it is hidden.
            m_spinAgainButton.SetActive(m_remainingOptionsCount > 1);
            ShowConfirmOrSpinAgainButtons(true);
        }
    }

    #endregion

    private void HandlePowerUpPicked()
    {
        PowerUpMenuItem powerUpButton = m_buttons[m_chosenPowerup].GetComponent<PowerUpMenuItem>();
        // The callback runs before the analytics event; PowerUpAvailable's callback destroys this
        // popup, and Unity defers Destroy to the end of the frame, so the lines below still run.
        m_selectedCallback(powerUpButton.GetItemType());

        string powerUpType = powerUpButton.GetItemType().ToString();
        powerUpType = powerUpType.ToLower();

        Dispatcher.SendEvent("powerup_used", "id", powerUpType);
    }

    private int ChoosePowerupAtRandom()
    {
        // Draws from a copy in which the previous pick has weight zero, so consecutive highlights
        // normally move to another button.
        float[] copiedProbabilities = new float[m_powerupProbabilities.Length];
        float totalValue = 0f;

        m_remainingOptionsCount = 0;

        for (int i = 0; i < m_powerupProbabilities.Length; i++)
        {
            if (i == m_chosenPowerup)
            {
                copiedProbabilities[i] = 0.0f;
            }
            else
            {
                copiedProbabilities[i] = m_powerupProbabilities[i];

                if (copiedProbabilities[i] > 0f)
                {
                    m_remainingOptionsCount++;
                }
            }

            totalValue += copiedProbabilities[i];
        }

        // If no other option has weight, the previous pick is returned again.
        if (totalValue == 0.0f)
        {
            return m_chosenPowerup;
        }

        // Get the random value
        float val = UnityEngine.Random.value * totalValue;

        // Calculate the weighted probability
        float currentProbability = 0;

        // Cumulative walk: weights 0.2, 0.3, 0.5 with index 0 as the previous pick become 0, 0.3,
        // 0.5, total 0.8; a drawn value of 0.5 passes 0 and 0.3 and stops at index 2.
        for (int c = 0; c < copiedProbabilities.Length; c++)
        {
            currentProbability += copiedProbabilities[c];

            // See if this is less than the probability
            if (val <= currentProbability)
            {
                m_chosenPowerup = c;
                break;
            }
        }

        return m_chosenPowerup;
    }

    public override void OnSpinAgainPressed()
    {
        // Offline, the no-connection popup appears and the current pick and buttons stay as they
        // are.
        bool connection = Application.internetReachability != NetworkReachability.NotReachable;

        if(!connection)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }
        else
        {
            MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((result) =>
            {
                switch (result)
                {
                    case AdsManager.VideoResult.Finished:
                    {
                        SuccessfulSpinAgain();
                        break;
                    }
                    case AdsManager.VideoResult.FailedNoInternet:
                    {
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
                        break;
                    }
                    // Every result except FailedNoInternet, not only Finished, grants the respin.
                    default:
                    {
                        SuccessfulSpinAgain();
                        break;
                    }
                }
            }, AD_LOCATION);
        }
    }

    private void SuccessfulSpinAgain()
    {
        base.OnSpinAgainPressed();

        StopHighlightingPowerup();
        // The current pick's weight stays zero for the rest of this popup, and its button is
        // dimmed to alpha 0.2.
        m_powerupProbabilities[m_chosenPowerup] = 0.0f;

        CanvasGroup grp = m_buttons[m_chosenPowerup].GetComponent<CanvasGroup>();
        grp.alpha = ALPHA_VALUE;

        ShowConfirmOrSpinAgainButtons(false);
        StartRandomSelectionSequence();
    }

    /// <summary>
    /// Button pressed, being held to one of the powerups.
    /// </summary>
    public override void OnUsePowerupPressed()
    {
        base.OnUsePowerupPressed();
        ShowConfirmOrSpinAgainButtons(false); 
        HandlePowerUpPicked();
    }
    #endregion
}
