/*
 * Plays the endless mode end to end through the test host, driving it with text commands ("touch",
 * "click", "contact", "pause", "resume"), advancing the engine clock and then reading the game's
 * singletons and scene objects. Most tests enter through StartRun, which boots, waits for an
 * authenticated player, marks the tutorial and basket hint as seen, clears the endless save,
 * relaunches, waits for the game settings and then calls Play. Play holds the press of play until
 * every save bucket has its server data. The tests then use Fire, PlayRound and PlayUntilGameOver
 * to move the run forward before checking screens, labels, saves and pegs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Utils;
using Core.XP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Screen = UnityEngine.Screen;

namespace Plinko.Tests
{
    /// <summary>
    /// Endless runs played through the host: touches aim and fire, contacts stand in for the physics.
    /// </summary>
    public class PlayTests : HostPlayTest
    {
        /// <summary>
        /// Read afresh at each use rather than cached, so no test keeps an instance across a
        /// Relaunch.
        /// </summary>
        private static GameManager Game => MonoSingleton<GameManager>.Instance;

        private static SaveHelpers Saves => MonoSingleton<SaveHelpers>.Instance;

        /// <summary>
        /// Leaves out pegs hit to zero that are still waiting to be removed, so the count drops at
        /// the last hit rather than after the removal delay. The list is rebuilt on every read.
        /// </summary>
        private static List<Peg> LivePegs => Object.FindObjectsOfType<Peg>().Where(peg => !peg.GetIsAwaitingDeath()).ToList();

        private static int BallsInPlay => Object.FindObjectsOfType<Ball>().Length;

        /// <summary>
        /// GameObject.Find returns null when no object has that name, so a missing label fails here
        /// with a NullReferenceException rather than an assertion.
        /// </summary>
        private static string Label(string name) => GameObject.Find(name).GetComponent<Text>().text;

        /// <summary>
        /// Runs each command in order and joins their echoed outputs, which lets a caller compare
        /// them exactly, as Play does with "clicked OnPlayPressed\n".
        /// </summary>
        private string Run(params string[] commands) => string.Concat(commands.Select(Run));

        /// <summary>
        /// A player past the tutorial and the basket hint presses play on the home menu.
        /// </summary>
        private void StartRun()
        {
            Boot();
            RunUntil(() => PlayerHandler.Instance.HasAuthPlayer());
            // Both flags are set before the Relaunch, because a plain Boot starts the tutorial, as
            // the last test shows.
            Saves.SetTutorialComplete();
            Saves.SetViewedBucketFTUE();
            // The tutorial run, saved at once and on the defaults if the settings had not come yet.
            Saves.ClearEndlessSaveLevel();
            Relaunch();
            // Waits for the settings so that the run is built from them and not from defaults.
            RunUntil(() => PlinkoGameSettingsManager.Instance.HasSettings());
            Play();
        }

        /// <summary>
        /// Presses play once the saved data that the start fetches from the server has come: a player
        /// takes the seconds that the rounds here (frames without real time) do not, and a later answer
        /// would put the server's older copy over the run's save.
        /// </summary>
        private void Play()
        {
            // Reads the private m_buckets field by reflection, so renaming that field makes
            // GetField return null and this line throw.
            var buckets = (List<BucketBase>)typeof(SaveDataManager).GetField("m_buckets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MonoSingleton<SaveDataManager>.Instance);
            // TrueForAll is true on an empty list, so with no buckets this waits for nothing.
            RunUntil(() => buckets.TrueForAll(bucket => bucket.GetRecievedServerDataFlag()));
            // The echo must match exactly, so a click that reached no handler fails here.
            Assert.Equal("clicked OnPlayPressed\n", Run("click OnPlayPressed"));
            RunUntil(() => Game.GetLevel() != null);
        }

        private void PlayUntilGameOver()
        {
            // Stops at game over or after ten rounds, whichever comes first. The assertion below
            // fails any run still alive after ten.
            for (int i = 0; i < 10 && !Game.IsGameOver(); i++)
                PlayRound();
            Assert.True(Game.IsGameOver());
        }

        [Fact]
        public void AnEndlessRunStartsFromHomeWithThreeRowsOfPegsAndIsSavedAtOnce()
        {
            // A 1125 x 2436 screen is 2.17 times as tall as it is wide, against 1.78 for the 1242
            // x 2208 design, so the camera check at the end has a taller screen to answer to.
            Screen.width = 1125;
            Screen.height = 2436;
            try
            {
                StartRun();
            }
            finally
            {
                // Restored in finally so that the following tests boot on the default size even if
                // StartRun throws.
                Screen.width = 750;
                Screen.height = 1334;
            }
            Assert.Equal("GameScreen(Clone)", TopScreen());
            Assert.Equal(1, Game.GetRoundNumber());
            // Distinct rows sorted ascending must be exactly 0, 1 and 2, so a fourth row or a gap
            // fails.
            Assert.Equal(new[] { 0, 1, 2 }, LivePegs.Select(peg => peg.GetPosY()).Distinct().OrderBy(y => y));
            Assert.Equal(1, JsonUtility.FromJson<GameManager.SaveState>(Saves.GetEndlessSave()).m_currentLevelScore);
            Assert.Contains("round 1, 12 balls, cannon NORMAL ready", Run("screen"));
            // A screen taller than the design's 1242 x 2208 widens the camera's view.
            Assert.Equal(11.8f, Object.FindObjectOfType<PlayerCamera>().m_camera.orthographicSize, 1);
        }

        [Fact]
        public void ADragAimsAndTheReleaseFiresEveryBallButATapDoesNot()
        {
            StartRun();
            // Down and up at one point give no drag. The two seconds leave time for any ball that
            // would have been fired to appear.
            Run("touch down 500 1000", "touch up 500 1000");
            Engine.Advance(2f);
            Assert.Equal(0, BallsInPlay);

            Fire();
            // All twelve balls of the "12 balls" status line are in play at once.
            Assert.Equal(12, BallsInPlay);
            Assert.True(Game.GetLevel().GetCannonController().GetCurrentCannon().GetHasCannonFired());
            Assert.False(Game.GetCannonInteractionAllowed());
            Ball ball = Object.FindObjectOfType<Ball>();
            // Both velocity components are negative, so the ball leaves down and to the left.
            Assert.True(ball.GetComponent<Rigidbody2D>().velocity.x < 0 && ball.GetComponent<Rigidbody2D>().velocity.y < 0);
        }

        [Fact]
        public void HittingAPegLowersItsValueAndAtZeroRemovesIt()
        {
            StartRun();
            Fire();
            Peg peg = LivePegs[0];
            int value = peg.GetValue(), pegs = LivePegs.Count;
            string name = peg.name + "#0";
            Run("contact Ball(Clone) " + name);
            Assert.Equal(value - 1, peg.GetValue());
            // The loop starts at 1 because one hit is already made. For a value of 3 that is one
            // hit above and two here, which brings the peg to zero.
            for (int hit = 1; hit < value; hit++)
                Run("contact Ball(Clone) " + name);
            Assert.True(peg.GetIsAwaitingDeath());
            Engine.Advance(0.5f);
            // Unity's == reports a destroyed object as null, which is how the removal is observed.
            Assert.True(peg == null);
            Assert.Equal(pegs - 1, LivePegs.Count);
            // The first hit started the frame-rate check; at 60 frames a second the device is not slow.
            Engine.Advance(2f);
            Assert.False(Core.Utils.SlowDeviceCheck.IsSlowDevice());

            // Measured afresh at 25 frames a second, the player pausing just after the hit, it is slow.
            FieldInfo Field(string field) => typeof(SlowDeviceCheck).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
            // Puts the check's private static state back so the next hit starts a new measurement.
            Field("s_deviceType").SetValue(null, -1);
            Field("s_deltaTime").SetValue(null, 0f);
            Field("s_avgFPS").SetValue(null, 0f);
            // 0.04 seconds a frame is 25 frames a second.
            Engine.FrameTime = 0.04f;
            try
            {
                Run("contact Ball(Clone) " + LivePegs[0].name + "#0");
                Run("click OnPausePressed");
                Engine.Advance(5f);
            }
            finally
            {
                // Restored in finally so that later tests run at 60 frames a second even if the
                // run above throws.
                Engine.FrameTime = 1f / 60f;
            }
            Assert.True(SlowDeviceCheck.IsSlowDevice());
        }

        [Fact]
        public void ABallInTheBasketCountsAndAFullBasketGivesABall()
        {
            StartRun();
            Fire();
            // The basket starts at 3. Each ball in it lowers the count by one and leaves play, so
            // 12 balls become 11.
            Assert.Equal("3", Label("m_textCount"));
            Run("contact Ball(Clone) Winner");
            Assert.Equal("2", Label("m_textCount"));
            Assert.Equal(11, BallsInPlay);
            Run("contact Ball(Clone) Winner", "contact Ball(Clone) Winner", "contact Ball(Clone) Winner");
            // The fourth ball fills the basket: the cannon's count goes from 12 to 13, while 12 −
            // 4 = 8 balls stay in play.
            Assert.Equal(13, Game.GetLevel().GetCannonController().GetGameBallsCount());
            Assert.Equal(8, BallsInPlay);

            Run("contact Ball(Clone)* Floor");
            Engine.Advance(0.5f);
            Assert.Equal(2, Game.GetRoundNumber());
            // The new round resets the basket count to 3.
            Assert.Equal("3", Label("m_textCount"));
        }

        [Fact]
        public void WhenAllBallsAreBackThePegsClimbANewRowComesAndTheRoundIsSaved()
        {
            StartRun();
            // Snapshot keyed by peg object. Every peg in it must survive the round, since each one
            // is read again below.
            Dictionary<Peg, int> heights = LivePegs.ToDictionary(peg => peg, peg => peg.GetPosY());
            PlayRound();
            Assert.Equal(2, Game.GetRoundNumber());
            Assert.Equal("2", Label("m_roundNumber"));
            Assert.All(heights, pair => Assert.Equal(pair.Value + 1, pair.Key.GetPosY()));
            // At least one peg absent from the snapshot now sits in row 0, which is the new row.
            Assert.Contains(LivePegs, peg => !heights.ContainsKey(peg) && peg.GetPosY() == 0);
            Assert.True(Game.GetCannonInteractionAllowed());
            Assert.Equal(2, JsonUtility.FromJson<GameManager.SaveState>(Saves.GetEndlessSave()).m_currentLevelScore);

            // Every two to four rounds the bonus basket comes in for one round.
            var baskets = new List<string>();
            // Four rounds, 3 to 6. A gap of two to four rounds puts at least one bonus basket
            // among them.
            for (int round = 3; round <= 6; round++)
            {
                PlayRound();
                baskets.Add(Object.FindObjectOfType<Basket>().GetType().Name);
            }
            Assert.Contains("BonusBasket", baskets);
            // Zip pairs each round with the next, so two bonus baskets in a row fail.
            Assert.DoesNotContain(baskets.Zip(baskets.Skip(1)), pair => pair.First == "BonusBasket" && pair.Second == "BonusBasket");
        }

        [Fact]
        public void PegsAtTheDeathHeightEndTheRunOnTheResultsWithTheBestAndXP()
        {
            // With no video ready, game over goes straight to the results instead of the continue
            // offer of the next test.
            IronSource.TestAgent.SetRewardedVideoReadyForTest(false); // no continue offer
            StartRun();
            // The data's special offer shows over the results from the second start that has fetched the offers.
            RunUntil(() => SaveDataManager.GetInt("boot_count", 0) == 1);
            Relaunch();
            Play();
            PlayUntilGameOver();
            int round = Game.GetRoundNumber();
            Assert.Contains(LivePegs, peg => peg.GetInGameOver());
            Engine.Advance(1.5f);
            // Compares the exact sequence of popup names, so both must be open and no other popup.
            Assert.Equal(new[] { "LevelFinished(Clone)", "SpecialOfferPopup(Clone)" }, Object.FindObjectsOfType<PopupBase>().Select(p => p.name));
            Assert.Equal(round.ToString(), Label("m_currentScore"));
            Assert.Equal("BEST " + round, Label("m_bestScore"));
            Engine.Advance(1f);
            Assert.NotNull(GameObject.Find("NewHighScore"));
            // Either counter may show the gain, because the XP can fall back when a level is
            // gained.
            Assert.True(MonoSingleton<XPManager>.Instance.GetXP() > 0 || MonoSingleton<XPManager>.Instance.GetLevel() > 1);
            Assert.Equal(round, Saves.GetHighestEndlessLevel());
            // The save is emptied at game over, so a relaunch does not resume a finished run.
            Assert.True(string.IsNullOrEmpty(Saves.GetEndlessSave()));

            // Customise opens over the results and closes back to them; home leaves the run.
            Run("click ResultsCustomise");
            Assert.Equal("CustomiseScreen(Clone)", TopScreen());
            Run("click OnBackButtonPressed");
            RunUntil(() => TopScreen() == "GameScreen(Clone)");
            Run("click ResultsHome");
            RunUntil(() => TopScreen() == "HomeMenu(Clone)");
            Assert.Null(Game.GetLevel());

            // The run's statistics go to analytics, sent when the app goes to the background.
            Run("pause");
            // Waits until one of the stored analytics batches holds the stats event with this
            // run's round as level_reached.
            RunUntil(() => m_server.Store.All("analytics").SelectMany(batch => batch["events"])
                .Any(e => (string)e["event"] == "ballblast_endless_stats" && (int)e["params"]["level_reached"] == round));
        }

        [Fact]
        public void WithARewardedVideoReadyTheRunIsOfferedOneContinue()
        {
            StartRun();
            PlayUntilGameOver();
            int round = Game.GetRoundNumber();
            Engine.Advance(1f);
            // Only the video offer is open, and no results yet.
            Assert.Equal(new[] { "GameOverVideoOpportunityMenu(Clone)" }, Object.FindObjectsOfType<PopupBase>().Select(p => p.name));
            Run("click ContinueWithVideo");
            RunUntil(() => Object.FindObjectsOfType<PopupBase>().Length == 0 && Game.GetCannonInteractionAllowed());
            Assert.False(Game.IsGameOver());
            // After the continue, no live peg is within one row of the death height.
            Assert.DoesNotContain(LivePegs, peg => peg.GetRowsBelowDeathHeight() <= 1);
            Assert.Equal(round, Game.GetRoundNumber());

            // The offer comes once a run: the next game over goes to the results, and retry starts afresh.
            PlayUntilGameOver();
            Engine.Advance(1.5f);
            // The second game over opens only the results, so the offer did not come again.
            Assert.Equal(new[] { "LevelFinished(Clone)" }, Object.FindObjectsOfType<PopupBase>().Select(p => p.name));
            Run("click ResultsRetry");
            RunUntil(() => Object.FindObjectsOfType<PopupBase>().Length == 0);
            Assert.Equal(1, Game.GetRoundNumber());
            Assert.True(Game.GetCannonInteractionAllowed());
        }

        [Fact]
        public void RetryShowsAnInterstitialOnlyAfterTheSettingsNumberOfGames()
        {
            IronSource.TestAgent.SetRewardedVideoReadyForTest(false);
            StartRun();
            // Past the settings' delays before a first session's interstitials.
            Engine.Advance(180f);
            int interstitials = 0;
            Core.Events.AdEvents.InterstitialAdShown += () => interstitials++;
            for (int game = 1; game <= 2; game++)
            {
                PlayUntilGameOver();
                Engine.Advance(1.5f);
                Run("click ResultsRetry");
                RunUntil(() => Game.GetRoundNumber() == 1 && Game.GetCannonInteractionAllowed());
                // No interstitial after the first retry and one after the second.
                Assert.Equal(game == 2 ? 1 : 0, interstitials);
            }
        }

        [Fact]
        public void APauseWhileAlreadyPausedDoesNothingAndResumeGoesOn()
        {
            StartRun();
            Run("click OnPausePressed");
            Assert.True(Game.IsPaused());
            Assert.Equal(0f, Time.timeScale);
            // A second pause click and a background pause while already paused leave exactly one
            // pause menu.
            Run("click OnPausePressed", "pause", "resume");
            Assert.Single(Object.FindObjectsOfType<PauseMenu>());
            Run("click Resume");
            Assert.False(Game.IsPaused());
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Game.GetCannonInteractionAllowed());

            // Going to the background pauses the run; it comes back with the pause menu.
            Run("pause", "resume");
            Assert.True(Game.IsPaused());
            Assert.Single(Object.FindObjectsOfType<PauseMenu>());
        }

        [Fact]
        public void RestartFromPauseStartsAfreshAndQuitKeepsTheRunForLater()
        {
            StartRun();
            PlayRound();
            Run("click OnPausePressed", "click Retry");
            // Retry asks for confirmation before restarting.
            Assert.NotNull(Object.FindObjectOfType<AreYouSureMenu>());
            Run("click Confirm");
            Engine.Advance(0.5f);
            Assert.Equal(1, Game.GetRoundNumber());
            Assert.False(Game.IsPaused());

            PlayRound();
            Run("click OnPausePressed", "click Quit");
            RunUntil(() => TopScreen() == "HomeMenu(Clone)");
            // Quit keeps the run's save at round 2 so the home menu can resume it later.
            Assert.Equal(2, JsonUtility.FromJson<GameManager.SaveState>(Saves.GetEndlessSave()).m_currentLevelScore);
        }

        [Fact]
        public void ASavedRunComesBackAfterARelaunchWithItsPegsAndRound()
        {
            StartRun();
            PlayRound();
            PlayRound();
            // Sorting the entries makes the comparison independent of the order in which objects
            // are found. Each entry holds a peg's name, position and value.
            string Board() => string.Join(" ", LivePegs.Select(peg => peg.name + peg.GetPosX() + "," + peg.GetPosY() + "=" + peg.GetValue()).OrderBy(s => s));
            string board = Board();
            // Checks that at least one square peg is on the board, so its type is also compared
            // after the relaunch.
            Assert.Contains("PegSquare", board);

            Relaunch();
            Play();
            Assert.Equal(3, Game.GetRoundNumber());
            Assert.Equal("3", Label("m_roundNumber"));
            // Every peg comes back with the same type, position and value.
            Assert.Equal(board, Board());
        }

        [Fact]
        public void TheTutorialFiresOnATapAndFinishesIntoAnEndlessRun()
        {
            Boot();
            // Without the flags that StartRun sets, Boot goes into the tutorial.
            RunUntil(() => Game.IsTutorialOn() && Game.GetLevel() != null);
            Assert.Equal(GameManager.GameType.FTUE, Game.GetGameType());
            Assert.Contains(LivePegs, peg => peg.GetPosX() == 4 && peg.GetPosY() == 1);
            // A tap with no drag fires in the tutorial, unlike in the endless test above.
            Run("touch down 500 1000", "touch up 500 1000");
            Engine.Advance(2f);
            Assert.Equal(Game.GetLevel().GetCannonController().GetGameBallsCount(), BallsInPlay);

            Run("contact Ball(Clone)* Floor");
            Engine.Advance(1f);
            Assert.False(Game.IsTutorialOn());
            Assert.True(Saves.GetTutorialComplete());
            Assert.Equal(GameManager.GameType.ENDLESS, Game.GetGameType());
            Assert.Equal(1, Game.GetRoundNumber());
            // The floor contact ends the tutorial round and leaves no ball in play.
            Assert.Equal(0, BallsInPlay);
            Assert.True(Game.GetCannonInteractionAllowed());
        }
    }
}
