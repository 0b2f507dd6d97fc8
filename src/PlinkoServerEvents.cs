/*
 * Raises the static GameSettingsUpdated event for any attached handlers; nothing happens when none
 * are attached.
 */
using UnityEngine;

public class PlinkoServerEvents : MonoBehaviour
{
	// EVENT: PLATFORM GAME SETTINGS UPDATED
	public delegate void GameSettingsUpdatedDelegate();
	public static event GameSettingsUpdatedDelegate GameSettingsUpdated;
	public static void SendGameSettingsUpdatedEvent()
	{
		if (GameSettingsUpdated != null) 
		{
			GameSettingsUpdated();
		}
	}
}
