using System;
using Evrario;

namespace EvrarioObjects
{
	/// <summary>
	/// A currency of the bank; the game uses it by its code.
	/// </summary>
	[Serializable]
	public class Currency : ServerObjectDocument
	{
	}

	/// <summary>
	/// A group of catalogue items; the game only keeps them by objectID.
	/// </summary>
	[Serializable]
	public class InventoryGroup : ServerObjectDocument
	{
	}

	/// <summary>
	/// A rarity of catalogue items; items name it by its objectID.
	/// </summary>
	[Serializable]
	public class ItemRarity : ServerObjectDocument
	{
	}
}
