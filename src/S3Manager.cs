/*
 * Downloads the game settings and challenge JSON at startup, each in its own coroutine, and passes
 * the raw body text to static event subscribers. A failed download waits, doubles the shared delay
 * and starts a fresh request.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;
using UnityEngine;

public class S3Manager : MonoSingleton<S3Manager>
{
	/// <summary>
	/// This delay is static, shared by both request chains and only ever doubled. Waits run 2, 4, 8
	/// seconds and so on across the failures of both downloads combined.
	/// </summary>
	static float s_waitTime = 2.0f;

	/// <summary>
	/// The settings address includes GetApplicationVersion, so each app version fetches its own
	/// settings file.
	/// </summary>
	string S3_GAME_SETTINGS_URL = "https://downloads.example/Tens/TensConfig-" + GetApplicationVersion() + ".json?random=";
	string S3_CHALLENGE_MODE_URL = "https://downloads.example/Tens/TensChallenges-1.0.json?random=";

	public delegate void RecievedGameSettingsDelegate(string data);
	public static event RecievedGameSettingsDelegate OnRecievedGameSettings;
	public static void SendReceivedGameSettingsEvent(string data)
	{
		if (OnRecievedGameSettings != null)
		{
			OnRecievedGameSettings(data);
		}
	}

	public delegate void RecievedChallengesDelegate(string data);
	public static event RecievedChallengesDelegate OnRecievedChallenges;
	public static void SendReceivedChallengesEvent(string data)
	{
		if (OnRecievedChallenges != null)
		{
			OnRecievedChallenges(data);
		}
	}

	protected override void Init()
	{
		// Appends a number from 1000000 to 8999999 to the random query parameter. Each launch then
		// requests a distinct URL, so a cached response for an earlier URL is not reused.
		S3_CHALLENGE_MODE_URL += Random.Range(1000000, 9000000);
		S3_GAME_SETTINGS_URL += Random.Range(1000000, 9000000);
		RequestGameSettings();
		RequestChallenges();
	}

	public void RequestGameSettings()
	{
		StartCoroutine(RequestGameSettingsFromS3());
	}

	public void RequestChallenges()
	{
		StartCoroutine(RequestChallengesFromS3());
	}

	public IEnumerator RequestChallengesFromS3()
	{
		WWW www = new WWW(S3_CHALLENGE_MODE_URL);

		yield return www;

		// An error or an empty body counts as failure and is retried.
		if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			SendReceivedChallengesEvent(www.text);
		}
		else
		{
			yield return new WaitForSeconds(s_waitTime);
			s_waitTime *= 2.0f;
			// Retries by starting a new coroutine through RequestChallenges rather than looping,
			// so this coroutine ends here.
			RequestChallenges();
		}
	}

	public IEnumerator RequestGameSettingsFromS3()
	{
		Debugger.Log("S3_GAME_SETTINGS_URL = " + S3_GAME_SETTINGS_URL);

		WWW www = new WWW(S3_GAME_SETTINGS_URL);

		yield return www;

		if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			SendReceivedGameSettingsEvent(www.text);
		}
		else
		{
			yield return new WaitForSeconds(s_waitTime);
			s_waitTime *= 2.0f;
			RequestGameSettings();
		}
	}

	public static string GetApplicationVersion()
	{
		return "1.3.1.1377";
	}

	/// <summary>
	/// Keeps the first three dot-separated parts and appends the suffix: 1.3.1.1377 with suffix -a
	/// gives 1.3.1-a. Any other part count fails the assert and returns the whole version plus the
	/// suffix.
	/// </summary>
	static string CalculateVersion(string version, string suffix)
	{
		string[] versions = version.Split(new[] { "." }, System.StringSplitOptions.None);

		Debugger.Assert(versions.Length == 4, "Auth::GetApplicationVersion() we do not have a 4 piece build number");

		if (versions.Length == 4)
		{
			version = string.Empty;
			for (int i = 0; i < versions.Length - 1; ++i)
			{
				if (i > 0)
				{
					version += ".";
				}
				version += versions[i];
			}
		}

		version += suffix;
		return version;
	}
}
