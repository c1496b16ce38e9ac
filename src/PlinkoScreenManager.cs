/*
 * Maps the Screen enum to prefab resource paths and forwards push, replace, replace-all and pop
 * calls to the ScreenManager singleton. The mapping is purely positional: the enum value's integer
 * is used as the index into ScreenNames. Every method except PopScreen resolves its path through
 * GetScreenName before forwarding.
 */
using Core.Utils;

using UI;

public static class PlinkoScreenManager
{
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
	/// Order must match the Screen enum entry for entry. For example, LEVEL_SELECT_SCREEN is 3 and
	/// loads the ChallengeMenu path. An enum value with no path here throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string[] ScreenNames = new string[]
	{
		"Prefabs/Screens/HomeMenu",
		"Prefabs/Screens/GameScreen",
		"Prefabs/Screens/CustomiseScreen",
		"Prefabs/Screens/ChallengeMenu",
		"Prefabs/Screens/FTUEScreen",
		"Prefabs/Screens/LoadingScreen"};

	//---------------------------------------------------------------------------------------------
    public static UI.Screen PushScreen(Screen screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
		
        return MonoSingleton<ScreenManager>.Instance.PushScreen(screenName, pushBehind);
    }

    public static UI.Screen ReplaceScreen(Screen screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
		
        return MonoSingleton<ScreenManager>.Instance.ReplaceScreen(screenName, pushBehind);
    }

    public static UI.Screen ReplaceAllScreens(Screen screen)
    {
        string screenName = GetScreenName(screen);
		
        return MonoSingleton<ScreenManager>.Instance.ReplaceAllScreens(screenName);
    }

    public static void PopScreen()
    {
        MonoSingleton<ScreenManager>.Instance.PopScreen();
    }
    
    //---------------------------------------------------------------------------------------------
    private static string GetScreenName(Screen screen)
    {
		// The cast gives the declaration position, so FTUE_SCREEN becomes 4 and selects the
		// FTUEScreen path.
		int index = (int)screen;
		return ScreenNames[index];
	}
}
