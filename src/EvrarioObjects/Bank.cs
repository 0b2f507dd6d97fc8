using System;
using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// The player's currency balances on the server, by currency code.
	/// </summary>
	[Serializable]
	public class Bank : ServerObjectDocument
	{
		public Dictionary<string, int> balances = new Dictionary<string, int>();

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("balances", () => balances);
		}
	}
}
