using UnityEngine;

/// <summary>
/// Power-up basket whose bumper sends balls back up from the bottom; it stays for
/// bumperBasketActiveTurns rounds.
/// </summary>
public class BumperBasket : NormalBasket
{
	protected override int GetActiveTurns()
	{
		return Mathf.Max(1, PlinkoGameSettingsManager.Instance.GetGameSettings().basketSettings.bumperBasketActiveTurns);
	}
}
