/*
 * Drives the full game through the host's boot scene, as a player would. It clicks named buttons,
 * presses keys and fires menu triggers, then checks the top screen, found components and the text
 * dumped by Run("screen"). BootReturningPlayer saves progress, then relaunches so that the next
 * start reads it back. The tests cover the first-start tutorial, the home and challenge menus,
 * settings, the rating prompt, the ranking, XP levels and the customise hint.
 */
using System.Linq;
using Core.Audio;
using Core.Utils;
using Core.XP;
using Facebook.Unity;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// The game as the host starts it: the boot scene, its screens and popups, driven by clicks.
    /// </summary>
    public class ScreenTests : HostPlayTest
    {
        /// <summary>
        /// A player who has played before: the tutorial is done, the best endless round and one challenge level.
        /// </summary>
        private void BootReturningPlayer(int bestRound)
        {
            // The first boot creates the player; the progress set next is saved and only takes
            // effect once Relaunch starts the game again and a frame runs.
            Boot();
            RunUntil(() => PlayerHandler.Instance.HasAuthPlayer());
            MonoSingleton<SaveHelpers>.Instance.SetTutorialComplete();
            MonoSingleton<SaveHelpers>.Instance.SetHighestEndlessLevel(bestRound);
            MonoSingleton<SaveHelpers>.Instance.ChallengeCompleted(1);
            Relaunch();
            Engine.Frame(Engine.FrameTime);
        }

        [Fact]
        public void AFirstStartGoesFromTheLoadingScreenToTheTutorial()
        {
            Boot();
            // Right after boot the loading screen is on top; the tutorial game screen only follows
            // after frames run.
            Assert.Equal("LoadingScreen(Clone)", TopScreen());
            RunUntil(() => TopScreen() == "GameScreen(Clone)");
            Assert.NotNull(Object.FindObjectOfType<Tutorial>());
        }

        [Fact]
        public void AReturningPlayerReachesTheHomeMenuWithTheBestRound()
        {
            BootReturningPlayer(12);
            string screen = Run("screen");
            // The 12 passed to BootReturningPlayer is the round shown as the best level.
            Assert.Contains("text m_bestScore: BEST LEVEL 12", screen);
            Assert.Contains("text m_TopButtonText: PLAY", screen);
            Assert.Contains("text m_BottomButtonText: CHALLENGES", screen);
        }

        [Fact]
        public void TheChallengeListHasACellPerServerLevelWithTheLevelsPastTheReachedOneLocked()
        {
            BootReturningPlayer(3);
            // The menu needs the server's three levels before the list can hold a cell for each.
            RunUntil(() => MonoSingleton<LevelManager>.Instance.GetLevels()?.Count == 3);
            Assert.True(Click("OnChallengeModePressed"));
            RunUntil(() => TopScreen() == "ChallengeMenu(Clone)");
            LevelSelectCell[] cells = Object.FindObjectsOfType<LevelSelectCell>();
            Assert.Equal(3, cells.Length);
            // With challenge 1 completed, cells one and two are open and only the third is locked.
            Assert.Equal(new[] { false, false, true }, cells.Select(cell => cell.IsLocked()));

            // A locked level does nothing when pressed.
            cells[2].GetComponentsInChildren<Button>().First(b => b.name == "OnButtonPress").Press();
            // Half a second allows any screen change to start; the challenge menu still being on
            // top shows the press was ignored.
            Engine.Advance(0.5f);
            Assert.Equal("ChallengeMenu(Clone)", TopScreen());

            Assert.True(Click("OnBackPressed"));
            RunUntil(() => TopScreen() == "HomeMenu(Clone)");
        }

        [Fact]
        public void TheSettingsPopupOpensAndTheBackKeyClosesIt()
        {
            BootReturningPlayer(1);
            Assert.True(Click("OnSettingsbuttonPressed"));
            Assert.True(GameObject.Find("Settings").activeInHierarchy);
            Assert.True(Click("OnToggleSFX"));
            Assert.False(MonoSingleton<AudioManager>.Instance.AudioEnabled);
            // Escape acts as the back key, and one frame is enough for the popup to close so Find
            // no longer sees an active Settings object.
            Input.PressKey(KeyCode.Escape);
            Engine.Frame(Engine.FrameTime);
            Assert.Null(GameObject.Find("Settings"));

            // The sound stays off at the next start.
            Relaunch();
            // The SFX toggle is kept through the relaunch, not only for the current session.
            Assert.False(MonoSingleton<AudioManager>.Instance.AudioEnabled);
        }

        [Fact]
        public void RateUsOpensTheStoreAndTheRatingPromptIsPutOffByNotNow()
        {
            BootReturningPlayer(1);
            // The rate-us link comes from the server settings, so the click waits until the store
            // URL has arrived.
            RunUntil(() => !string.IsNullOrEmpty(PlinkoGameSettingsManager.Instance.GetGameSettings().links.appstoreURL));
            Assert.True(Click("OnRateUsPressed"));
            Assert.Equal("https://store.example/plinko", Application.lastOpenedURL);

            MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, 1);
            Assert.Null(Object.FindObjectOfType<RatingWidget>());
            // A count of 1 does not show the prompt, but 4 does; after "not now" a count of 5 no
            // longer brings it back.
            MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, 4);
            Assert.NotNull(Object.FindObjectOfType<RatingWidget>());
            Assert.True(Click("OnNotNowPressed"));
            MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, 5);
            Assert.Null(Object.FindObjectOfType<RatingWidget>());
        }

        [Fact]
        public void TheRankingStaysEmptyWithoutAFacebookLoginAndListsThePostedBestWithOne()
        {
            BootReturningPlayer(7);
            // The second argument marks the login as declined, so the ranking opens with an empty
            // list.
            FB.SetLoggedInForTest(false, true); // the player turns the login down
            Assert.True(Click("OnRankingPressed"));
            Engine.Advance(0.5f);
            RankingScreen ranking = Object.FindObjectOfType<RankingScreen>();
            Assert.Equal("", ranking.GetComponentInChildren<Text>().text);

            // Accepted the next time: the best round is posted and listed once.
            FB.SetLoggedInForTest(false);
            Assert.True(Click("OnRankingPressed"));
            RunUntil(() => ranking.GetComponentInChildren<Text>().text.Length > 0);
            // One line: rank 1, then the best round 7 posted after login.
            Assert.Equal("1. 7\n", ranking.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void GivenXPFillsTheBarAndRaisesTheLevel()
        {
            BootReturningPlayer(1);
            // 150 XP raises a returning player from level 1 to 2; two seconds let the bar fill
            // before the level and its text are read.
            MonoSingleton<XPManager>.Instance.GiveXP(150);
            Engine.Advance(2f);
            Assert.Equal(2, MonoSingleton<XPManager>.Instance.GetLevel());
            Assert.Contains("text m_levelText: 2", Run("screen"));
        }

        /// <summary>
        /// The hint waits for the settings' XP level (a start has the settings kept from the one before).
        /// </summary>
        [Fact]
        public void TheCustomiseHintIsNotShownBelowTheSettingsLevelAndShownOnceAtIt()
        {
            Boot();
            RunUntil(() => PlayerHandler.Instance.HasAuthPlayer() && PlinkoGameSettingsManager.Instance.HasSettings());
            MonoSingleton<SaveHelpers>.Instance.SetTutorialComplete();
            bool HintAfterRelaunch()
            {
                Relaunch();
                Engine.Frame(Engine.FrameTime);
                // Each call starts the game again, so every result is what a new start shows.
                return Object.FindObjectOfType<CustomiseFTUE>() != null;
            }

            // A new player is at level 1; the server's data puts the hint at level 2.
            Assert.False(HintAfterRelaunch());
            MonoSingleton<XPManager>.Instance.GiveXP(100);
            // 100 XP takes the player to exactly the settings' forceFTUEAfterXLevels, so the next
            // start shows the hint and the one after does not.
            Assert.Equal(PlinkoGameSettingsManager.Instance.GetGameSettings().xpSystemSettings.forceFTUEAfterXLevels, MonoSingleton<XPManager>.Instance.GetLevel());
            Assert.True(HintAfterRelaunch());
            Assert.False(HintAfterRelaunch());
        }
    }
}
