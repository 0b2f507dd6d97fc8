using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// Leaderboard requests. The answer's hit is the player's own score, its helpers the top scores
	/// of the first code's board (without codes, the default board).
	/// </summary>
	public static class Leaderboard
	{
		public class GetLeaderboard : BaseOptions
		{
			private readonly string[] m_codes;

			public GetLeaderboard() : this(new string[0])
			{
			}

			public GetLeaderboard(string[] codes)
			{
				m_codes = codes;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["codes"] = m_codes;
			}
		}

		/// <summary>
		/// A score for each code's board.
		/// </summary>
		public class PostLeaderboard : BaseOptions
		{
			private readonly int m_score;
			private readonly string[] m_codes;

			public PostLeaderboard(int score, string[] codes)
			{
				m_score = score;
				m_codes = codes;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["score"] = m_score;
				args["codes"] = m_codes;
			}
		}

		public static void RequestLeaderboardScore(GetLeaderboard options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("GET", "leaderboards", errorCallback, successCallback);
		}

		public static void PostLeaderboardScore(PostLeaderboard options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "leaderboards", errorCallback, successCallback);
		}
	}
}
