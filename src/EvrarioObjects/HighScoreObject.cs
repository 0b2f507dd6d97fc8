using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// One player's score on a leaderboard.
	/// </summary>
	[Serializable]
	public class HighScoreObject : ServerObjectDocument
	{
		public int score;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("score", () => score);
		}
	}
}
