using System.Text;
using Core.Facebook;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ranking widget: the scores the game posts to Facebook, one line each.
/// </summary>
public class RankingScreen : MonoBehaviour
{
	[SerializeField] private Text m_scores;

	public void FetchData()
	{
		FacebookHelper.GetMyLeaderboardScore((string score) =>
		{
			FBLeaderboardData data = JsonUtility.FromJson<FBLeaderboardData>(score);
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < data.data.Length; i++)
			{
				text.Append(i + 1).Append(". ").Append(data.data[i].score).Append('\n');
			}
			m_scores.text = text.ToString();
		}, () =>
		{
			m_scores.text = string.Empty;
		});
	}
}
