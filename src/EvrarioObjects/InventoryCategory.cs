using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// A category of items (ball, cannon, background...); items name it by its objectID.
	/// </summary>
	[Serializable]
	public class InventoryCategory : ServerObjectDocument
	{
		public string code;

		protected override void AddMappings()
		{
			base.AddMappings();
			AddMapping("code", () => code);
		}
	}
}
