/*
 * Shows the first power-up tutorial. On continue it re-enables the cannon that ShowPowerUpWon
 * disabled, starts the hand tutorial, removes itself and marks the tutorial as seen.
 */
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpFTUE : MonoBehaviour {
	[SerializeField] private Text m_text;

	public void Init() {
		m_text.text = TextManager.Get( "FTUEPowerUp.Text" );
	}

	public void OnContinuePressed() {
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed( true );
        MonoSingleton<FTUEManager>.Instance.CreatePowerUpHandFTUE();
		MonoSingleton<FTUEManager>.Instance.RemovePowerUpFTUE();
		MonoSingleton<SaveHelpers>.Instance.SetHasSeenPowerUpFTUE();
	}
}
