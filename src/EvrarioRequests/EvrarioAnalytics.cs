using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// Sends analytics events to the game server.
	/// </summary>
	public static class EvrarioAnalytics
	{
		public class AnalyticsOptions : BaseOptions
		{
			private readonly ArrayList m_events;
			private readonly bool m_forceActivate;

			/// <param name="forceActivate">Asks the server to switch analytics on for this player.</param>
			public AnalyticsOptions(ArrayList events, bool forceActivate)
			{
				m_events = events;
				m_forceActivate = forceActivate;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["events"] = m_events;
				args["force_activate"] = m_forceActivate;
			}
		}

		public static void Send(AnalyticsOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "analytics", errorCallback, successCallback);
		}
	}
}
