using System;
using System.Collections;
using UnityEngine;

namespace Evrario
{
	/// <summary>
	/// An image downloaded from the web, on an object of its own that goes once it has answered.
	/// </summary>
	public class WebImage : MonoBehaviour
	{
		public Texture2D texture;

		/// <param name="onProgress">Told the download's progress, when given.</param>
		/// <param name="tag">Names the object that asked, in the log.</param>
		public static void Request(string url, Action<WebImage> onSuccess, Action<string> onFail, Action<float> onProgress, string tag)
		{
			GameObject go = new GameObject("WebImage " + tag);
			DontDestroyOnLoad(go);
			WebImage image = go.AddComponent<WebImage>();
			image.StartCoroutine(image.Download(url, onSuccess, onFail, onProgress));
		}

		private IEnumerator Download(string url, Action<WebImage> onSuccess, Action<string> onFail, Action<float> onProgress)
		{
			WWW www = new WWW(url);
			yield return www;
			if (onProgress != null)
			{
				onProgress(1f);
			}
			if (string.IsNullOrEmpty(www.error))
			{
				texture = www.texture;
				onSuccess(this);
			}
			else if (onFail != null)
			{
				onFail(www.error);
			}
			Destroy(gameObject);
		}
	}
}
