/*
 * Chooses which no-ads store product ID to offer from the noAdsProductNumber in the current game
 * settings.
 */
using UnityEngine;
using PlinkoServerObject;


public class PlinkoProducts : Products
{
	public const string NO_ADS_CLIENT_ID = "ballblast_noads";
	public const string NO_ADS_2_CLIENT_ID = "ballblast_noads_2";
	public const string NO_ADS_3_CLIENT_ID = "ballblast_noads_3";

	public PlinkoProducts() : base()
	{}

	// -------- PUBLIC INTERFACE -------- //
	public override string GetNoAdsProduct()
	{
		PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
		// 1, 2 and 3 pick the matching ID; any other number, such as 0 or 4, falls through to the
		// first ID.
		switch(settings.noAdsProductNumber)
		{
			case 1:
				return NO_ADS_CLIENT_ID;
			case 2:
				return NO_ADS_2_CLIENT_ID;
			case 3:
				return NO_ADS_3_CLIENT_ID;
		}
		return NO_ADS_CLIENT_ID;
	}
}
