using System.Collections;
using System.Collections.Generic;
using System.Text;
using Core.Utils;
using EvrarioObjects;
using FenvaDex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The ranking widget: the leaderboard's top scores from the game server, one line each.</summary>
public class RankingScreen : RequestBaseBehaviour, LeaderboardServer.IDelegate
{
	[SerializeField] private Text m_scores;

	private LeaderboardServer m_server;

	public void FetchData()
	{
		if (m_server == null)
		{
			m_server = new LeaderboardServer(this);
		}
		m_server.GetLeaderboard();
	}

	public void LeaderboardSuccess(List<HighScoreObject> scores)
	{
		StringBuilder text = new StringBuilder();
		for (int i = 0; i < scores.Count; i++)
		{
			text.Append(i + 1).Append(". ").Append(scores[i].score).Append('\n');
		}
		m_scores.text = text.ToString();
	}

	public void LeaderboardFail(Hashtable error)
	{
		m_scores.text = string.Empty;
	}
}
