using Core;
using Core.Analytics;
using Core.Utils;
using UnityEngine;

/// <summary>
/// Asks the player to rate the app. Rating opens the store page for the platform; "not now" puts the
/// question off. By default the widget goes away after either answer.
/// </summary>
public class RatingWidget : MonoBehaviour
{
	private bool m_destroyOnRate = true;

	public void Init()
	{
		gameObject.SetActive(true);
		Dispatcher.SendEvent("rate_app_shown");
	}

	public void SetDestroyOnRate(bool destroy)
	{
		m_destroyOnRate = destroy;
	}

	public void OnRatePressed()
	{
		MonoSingleton<RateAppManager>.Instance.SetRated();
		var links = PlinkoGameSettingsManager.Instance.GetGameSettings().links;
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(links.appstoreAndroidURL);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Application.OpenURL(links.appstoreIOSURL);
		}
		else
		{
			Application.OpenURL(links.appstoreURL);
		}
		Dispatcher.SendEvent("rate_app_rated");
		Close();
	}

	public void OnNotNowPressed()
	{
		MonoSingleton<RateAppManager>.Instance.SetNotNow();
		Dispatcher.SendEvent("rate_app_not_now");
		Close();
	}

	private void Close()
	{
		if (m_destroyOnRate)
		{
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
