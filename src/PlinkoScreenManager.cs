using System;
using Core.Utils;
using UI;
using UnityEngine;

/// <summary>
/// A thin layer that maps Screen enum values to prefab paths for ScreenManager.
/// </summary>
public static class PlinkoScreenManager
{
	/// <summary>
	/// The screens that can be pushed by the screen manager
	/// </summary>
	public enum Screen
	{
		HOME_SCREEN,
		GAME_SCREEN,
		CUSTOMIZATION_SCREEN,
		LEVEL_SELECT_SCREEN,
		FTUE_SCREEN,
		LOADING_SCREEN
	}
	
	/// <summary>
	/// Indexed by the Screen enum's integer value, so entries must keep the enum's order. For
	/// example, LEVEL_SELECT_SCREEN (3) loads "Prefabs/Screens/ChallengeMenu".
	/// </summary>
	public static string[] ScreenNames = new[] { "Prefabs/Screens/HomeMenu", "Prefabs/Screens/GameScreen", "Prefabs/Screens/CustomiseScreen", "Prefabs/Screens/ChallengeMenu", "Prefabs/Screens/FTUEScreen", "Prefabs/Screens/LoadingScreen" };

	/// <summary>
	/// Push a screen onto the screen manager if it exists in the screen list
	///
	/// Screens are loaded from prefabs on the fly
	/// </summary>
	/// <param name="screen"></param>
	/// <param name="pushBehind"></param>
	/// <returns></returns>
	public static UI.Screen PushScreen(Screen screen, bool pushBehind = false)
	{
		string screenName = GetScreenName(screen);
		return MonoSingleton<ScreenManager>.Instance.PushScreen(screenName, pushBehind);
	}

	/// <summary>
	/// Replace the current screen with the requested screen
	/// </summary>
	/// <param name="screen"></param>
	/// <param name="pushBehind"></param>
	/// <returns></returns>
	public static UI.Screen ReplaceScreen(Screen screen, bool pushBehind = false)
	{
		string screenName = GetScreenName(screen);
		return MonoSingleton<ScreenManager>.Instance.ReplaceScreen(screenName, pushBehind);
	}

	/// <summary>
	/// Replace All screens that have been pushed on the stack with the size 1
	/// </summary>
	/// <param name="screen"></param>
	/// <returns></returns>
	public static UI.Screen ReplaceAllScreens(Screen screen)
	{
		string screenName = GetScreenName(screen);
		return MonoSingleton<ScreenManager>.Instance.ReplaceAllScreens(screenName);
	}

	/// <summary>
	/// Pop the current screen off the stack
	/// </summary>
	public static void PopScreen()
	{
		MonoSingleton<ScreenManager>.Instance.PopScreen();
	}

	/// <summary>
	/// Get the name of the screen from the screen enum
	///
	/// ScreenNames Array must contain the change.
	/// </summary>
	/// <param name="screen"></param>
	/// <returns></returns>
	private static string GetScreenName(Screen screen)
	{
		// No bounds check: a Screen value with no matching entry in ScreenNames throws
		// IndexOutOfRangeException.
		int index = (int)screen;
		return ScreenNames[index];
	}
}
