/// <summary>
/// Enum whose members count up from EVRARIO = 0 with no gaps, so MAX_SYSTEMS equals the number of
/// systems, 31. Inserting or moving a member renumbers every member after it, and new systems
/// placed before MAX_SYSTEMS keep it as the count.
/// </summary>
public class SharedSystems
{
	/// <summary>
	/// Names of the shared systems (WARNING! ORDER SENSITIVE)
	/// </summary>
	public enum Systems
	{
		EVRARIO = 0,
		OS_MESSAGES,
		HTTP_REQUEST,
		HTTP_RESPONSE,
		HTTP_PRETTY_RESPONSE,
		SERVER_OBJECT,
		SERVER_CACHE,
		ANALYTICS,
		AUDIO,
		SCREEN_MANAGER,
		POPUP_MANAGER,
		DRAG_AND_DROP,
		QUEST,
		UIIMAGE_PICKER,
		CAMERA_FEED,
		CORE,
		WEB_IMAGE,
		FACEBOOK_HELPER,
		MARKET,
		ADS,
		TEXT_MANAGER,
		APPS_FLYER,
		DEBUG_UTILS,
		MENU_MEDIATOR,
		NOTIFICATIONS,
		SAVE_DATA,
		EVERYPLAY,
		CROSS_PROMOTION,
		GAME_SETTINGS,
		MUTATION_HISTORY,
		SPECIAL_OFFER,

		MAX_SYSTEMS
	};
}
