using System;
using System.Collections;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// One saved-game document of the player: the values of one storage key.
	/// </summary>
	[Serializable]
	public class GameStorage : ServerObjectDocument
	{
		public string storageKey;
		public Hashtable data;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("storageKey", () => storageKey);
			AddMapping("data", () => data);
		}
	}
}
