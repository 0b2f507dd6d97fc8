namespace Core.Utils
{
    /// <summary>
    /// Watches for the moments the game reports (a challenge completed, the high score beaten) and
    /// asks the player to rate the app when one passes its threshold in the ratings settings.
    /// </summary>
    public class MenuObserver : MonoSingleton<MenuObserver>
    {
        public enum Triggers
        {
            COMPLETED_CHALLENGE,
            TIMES_HIGHSCORE_BEATEN
        }

        protected override void Init()
        {
        }

        /// <summary>
        /// value is the challenge level completed, or the times the high score was beaten.
        /// </summary>
        public void FireTrigger(Triggers trigger, int value)
        {
            PlinkoServerObject.GameSettings.RatingsSettings settings = MonoSingleton<Core.RateAppManager>.Instance.Settings;
            int threshold = trigger == Triggers.COMPLETED_CHALLENGE ? settings.ratingReviewThreshold : settings.ratingTimesHighScoreBeaten;
            if (value >= threshold && MonoSingleton<Core.RateAppManager>.Instance.CanAskForRating())
            {
                GameEvents.SendShowRateAppEvent();
            }
        }
    }
}
