/// <summary>
/// Comes in every few rounds for one round and fills with fewer balls
/// (bonusBucketRequiredCountDivisor).
/// </summary>
public class BonusBasket : NormalBasket
{
	protected override int GetRequiredCountDivisor()
	{
		return PlinkoGameSettingsManager.Instance.GetGameSettings().basketSettings.bonusBucketRequiredCountDivisor;
	}

	protected override int GetActiveTurns()
	{
		return 1;
	}
}
