/*
 * Holds the string values sent as analytics event parameters. They name game outcomes such as
 * complete or failed, and the screens or choices a player leaves through, such as pause_quit or
 * level_select.
 */
namespace Core.Analytics
{
    public class ParamValues
    {
        public const string GAME_OVER = "game_over";
        public const string PAUSE = "pause";
        public const string PAUSE_RETRY = "pause_retry";
        public const string PAUSE_QUIT = "pause_quit";
        public const string CONTINUE_NO_THANKS = "continue_no_thanks";
        public const string ENDLESS = "endless";
        public const string COMPLETE = "complete";
        public const string FAILED = "failed";
        public const string RETRY = "retry";
        public const string NEXT_LEVEL = "next_level";
        public const string YES = "yes";
        public const string NO = "no";
        public const string COSMETICS = "cosmetics";
        public const string HOME = "home";
        public const string CLOSED = "closed";
        /// <summary>
        /// The constant is named ROLLED, but the value callers send is "roll".
        /// </summary>
        public const string ROLLED = "roll";
        public const string LEVEL_FINISHED = "level_finished";
        public const string LEVEL_SELECT = "level_select";
        public const string SETTINGS = "settings";

    }
}
