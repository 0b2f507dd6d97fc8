/*
 * Plays a cross-promotion ad on this object when it starts and each time it is re-enabled, or
 * hides it, and reports clicks to analytics. The public Init stores the locations and dependencies
 * that the private Init reads, so it has to run before Start for them to take effect. An ad plays
 * only when the network is reachable and the location's settings allow it. The CrossPromotion
 * component is fetched and initialized on the first show, then only replayed.
 */
using System.Collections.Generic;
using UnityEngine;
using Evrario;

public class CrossPromotionAmbient : Core.Utils.BaseBehaviour
{
	private CrossPromotion m_crossPromotion;
	private string m_crossPromoLocation;
	private string m_analyticsLocation;
	/// <summary>
	/// Keeps OnEnable from running the private Init before Start. On the first enable, Start does
	/// it instead.
	/// </summary>
	private bool m_started = false;
	private List<CrossPromotion.VisualDependency> m_visualDependencies;

	public void PressedButton ()
	{
		m_crossPromotion.PressedAdd ();
		string trackingName = m_crossPromotion.GetCurrentAdAnalyticName();
		List<Core.Analytics.Dispatcher.Param> parameters = new List<Core.Analytics.Dispatcher.Param>();
		parameters.Add( new Core.Analytics.Dispatcher.Param("name", trackingName));
		parameters.Add( new Core.Analytics.Dispatcher.Param("location", m_analyticsLocation));
		Core.Analytics.Dispatcher.SendEvent("ambient_video_clicked", parameters.ToArray());
	}

	public void Init(string crossPromoLocation, string analyticsLocation, List<CrossPromotion.VisualDependency> dependencies = null)
	{
		m_analyticsLocation = analyticsLocation;
		m_crossPromoLocation = crossPromoLocation;
		m_visualDependencies = dependencies;

	}

	protected override void Start ()
	{
		base.Start();
		Init ();
		m_started = true;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Re-enables after Start replay or hide the ad again.
		if (m_started)
		{
			Init ();
		}
	}

	void Init()
	{
		bool wasShown = false;
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			CrossPromotionLocation promotionLocation = CrossPromotionManager.Instance.GetLocationSettings (m_crossPromoLocation);
			if (promotionLocation != null)
			{
				// All three location checks must pass, or the ad is hidden.
				if (promotionLocation.CanShow () && promotionLocation.CanShow_BootsBetween () && promotionLocation.CanShow_TimeBefore ()) 
				{
					if (m_crossPromotion == null) {
						m_crossPromotion = GetComponent<CrossPromotion> ();
						m_crossPromotion.Initialize (m_crossPromoLocation, m_visualDependencies);
						m_crossPromotion.PlayAd (null, null, true);
						m_visualDependencies = null; // important to avoid to hold a circular reference
					} else {
						m_crossPromotion.PlayAd (null, null, true);
					}
					wasShown = true;
				}
			}

		}
		if (!wasShown) {
			// Hide may run before any show, so the component is fetched here too, but only the
			// first show keeps it, once it has initialized it.
			CrossPromotion crossPromotion = m_crossPromotion;
			// When nothing was shown before, the component is fetched only for this call and is
			// not stored.
			if (crossPromotion == null) {
				crossPromotion = GetComponent<CrossPromotion> ();
			}
			crossPromotion.Hide ();
		}
	}
}
