using System;
using System.Collections.Generic;
using Core.Utils;

namespace Core
{
	/// <summary>
	/// Passes on what the operating system tells the app (a remote notification, a URL that opened
	/// the app). Messages that arrive before the game is ready are held until SetReadyForMessages.
	/// </summary>
	public class AppDelegateLoudspeaker : MonoSingleton<AppDelegateLoudspeaker>
	{
		public static event Action<string> OpenURL;
		public static event Action<string> ReceivedRemoteNotification;

		private readonly List<Action> m_heldMessages = new List<Action>();
		private bool m_ready;

		protected override void Init() {}

		public void SetReadyForMessages()
		{
			m_ready = true;
			foreach (Action message in m_heldMessages)
			{
				message();
			}
			m_heldMessages.Clear();
		}

		/// <summary>
		/// Called by the operating system's side when a remote notification arrives.
		/// </summary>
		public void OnRemoteNotification(string payload)
		{
			Deliver(() =>
			{
				if (ReceivedRemoteNotification != null)
				{
					ReceivedRemoteNotification(payload);
				}
			});
		}

		/// <summary>
		/// Called by the operating system's side when a URL opens the app.
		/// </summary>
		public void OnOpenURL(string url)
		{
			Deliver(() =>
			{
				if (OpenURL != null)
				{
					OpenURL(url);
				}
			});
		}

		private void Deliver(Action message)
		{
			if (m_ready)
			{
				message();
			}
			else
			{
				m_heldMessages.Add(message);
			}
		}
	}
}
