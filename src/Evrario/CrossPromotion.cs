using System;
using System.Collections;
using System.Collections.Generic;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Evrario
{
	/// <summary>
	/// Shows the current ad of a cross-promotion location: m_content with the ad's image, fetched from
	/// the cross-promotion host, in m_image. A showing that does not loop ends after the ad's timer.
	/// Each showing moves its location on to the next ad.
	/// </summary>
	public class CrossPromotion : MonoBehaviour
	{
		/// <summary>
		/// An object that is active exactly when the ad's showing is `visible`.
		/// </summary>
		public class VisualDependency
		{
			private readonly bool m_visible;
			private readonly GameObject m_target;

			public VisualDependency(bool visible, GameObject target)
			{
				m_visible = visible;
				m_target = target;
			}

			public void Apply(bool adShowing)
			{
				if (m_target != null)
				{
					m_target.SetActive(adShowing == m_visible);
				}
			}
		}

		[SerializeField] private GameObject m_content;
		[SerializeField] private RawImage m_image;

		private string m_location;
		private List<VisualDependency> m_dependencies = new List<VisualDependency>();
		private CrossPromotionAd m_ad;
		private Action m_onFinished;
		private Coroutine m_showing;

		/// <summary>
		/// The location when the device is online and the location has ads to show; else null.
		/// </summary>
		internal static CrossPromotionLocation GetShowableLocation(string location)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return null;
			}
			CrossPromotionLocation settings = CrossPromotionManager.Instance.GetLocationSettings(location);
			return settings != null && settings.CanShow() ? settings : null;
		}

		public void Initialize(string location, List<VisualDependency> dependencies)
		{
			m_location = location;
			m_dependencies = dependencies ?? new List<VisualDependency>();
		}

		/// <summary>
		/// onFinished runs when a showing that does not loop ends, at once when there is no ad to show.
		/// </summary>
		public void PlayAd(Action onStarted, Action onFinished, bool loop)
		{
			Hide();
			CrossPromotionLocation location = CrossPromotionManager.Instance.GetLocationSettings(m_location);
			if (location == null || location.GetAd() == null || location.IsEmptyAd())
			{
				if (onFinished != null)
				{
					onFinished();
				}
				return;
			}

			m_ad = location.GetAd();
			location.CacheNext();
			location.BumpIndex();
			location.UpdateAd();
			m_onFinished = onFinished;
			m_content.SetActive(true);
			ApplyDependencies(true);
			m_showing = StartCoroutine(Show(location, loop));
			if (onStarted != null)
			{
				onStarted();
			}
		}

		private IEnumerator Show(CrossPromotionLocation location, bool loop)
		{
			string image = location.GetImage();
			if (image != null)
			{
				WWW www = new WWW(image);
				while (!www.isDone) { yield return null; }
				if (string.IsNullOrEmpty(www.error))
				{
					m_image.texture = www.texture;
				}
			}
			if (loop || m_ad.timer <= 0)
			{
				yield break;
			}
			yield return new WaitForSecondsRealtime(m_ad.timer / 1000f);
			Finish();
		}

		/// <summary>
		/// Hides the ad and gives the objects that depend on it their state without it.
		/// </summary>
		public void Hide()
		{
			if (m_showing != null)
			{
				StopCoroutine(m_showing);
				m_showing = null;
			}
			m_ad = null;
			m_onFinished = null;
			ApplyDependencies(false);
			m_content.SetActive(false);
		}

		/// <summary>
		/// Opens the shown ad's page.
		/// </summary>
		public void PressedAdd()
		{
			if (m_ad != null && !string.IsNullOrEmpty(m_ad.actionUrl))
			{
				Application.OpenURL(m_ad.actionUrl);
			}
		}

		public string GetCurrentAdAnalyticName()
		{
			return m_ad != null ? m_ad.objectID : string.Empty;
		}

		private void Finish()
		{
			Action onFinished = m_onFinished;
			Hide();
			if (onFinished != null)
			{
				onFinished();
			}
		}

		private void ApplyDependencies(bool adShowing)
		{
			foreach (VisualDependency dependency in m_dependencies)
			{
				dependency.Apply(adShowing);
			}
		}
	}
}
