/*
 * Raises ItemEquipped for its subscribers; with none subscribed, sending does nothing.
 */
using System;

namespace Core.Events
{
	public static class UIEvents
	{
		public static event Action ItemEquipped;

		public static void SendItemEquippedEvent()
		{
			if (ItemEquipped != null)
			{
				ItemEquipped();
			}
		}
	}
}
