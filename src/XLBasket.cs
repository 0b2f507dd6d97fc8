using UnityEngine;

/// <summary>
/// Power-up basket that is wider than the normal one; it stays for xlBasketActiveTurns rounds.
/// </summary>
public class XLBasket : NormalBasket
{
	protected override int GetActiveTurns()
	{
		return Mathf.Max(1, PlinkoGameSettingsManager.Instance.GetGameSettings().basketSettings.xlBasketActiveTurns);
	}
}
