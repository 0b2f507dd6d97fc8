/*
 * Gives MonoBehaviours a shared lifecycle: Awake caches the UIAnimator on the same GameObject and
 * then calls AddEventHandlers, and OnDestroy calls RemoveEventHandlers after the base cleanup.
 */
using UnityEngine;
using Core.Utils;
using UI;


namespace PlinkoCore
{
	public class PlinkoBaseBehaviour : RequestBaseBehaviour
	{
		protected UIAnimator m_uiAnimator;

		// -------- OVERRIDE SECTION ------- //
		protected override void Awake()
		{
			base.Awake();
			m_uiAnimator = GetComponent<UIAnimator>();
			AddEventHandlers();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy();
			RemoveEventHandlers();
		}

		// -------- VIRTUAL SECTION -------- //
		protected virtual void AddEventHandlers() {}
		protected virtual void RemoveEventHandlers() {}
	}
}
