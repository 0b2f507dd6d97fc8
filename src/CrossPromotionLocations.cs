/*
 * Names the cross-promotion placements; the fields are static but neither const nor readonly, so
 * code can reassign them at runtime.
 */
using UnityEngine;



public static class CrossPromotionLocations
{
	public static string AMBIENT = "Ambient";
	public static string INTERSTITIAL = "Interstitial";
	public static string BOOT_INTERS = "Boot";
	public static string SETTINGS = "Settings Popup";
	public static string BANNER = "Banner";
	public static string FEATURE = "Feature";
}
