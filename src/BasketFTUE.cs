/*
 * On continue, plays the select sound, asks the FTUE manager to remove the bucket tutorial, and
 * records in the save that it was viewed.
 */
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Evrario;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasketFTUE : MonoBehaviour
{
	public void OnContinuePressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_SFX, 1.0f);

		MonoSingleton<FTUEManager>.Instance.RemoveBucketFTUE();
		
		MonoSingleton<SaveHelpers>.Instance.SetViewedBucketFTUE();
	}
}
