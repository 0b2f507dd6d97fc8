using System.Linq;
using Core.Utils;
using Core.XP;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Plinko.Tests
{
    /// <summary>
    /// Challenge levels through the host: built from the server's documents, won, lost and played again.
    /// </summary>
    public class ChallengeTests : HostPlayTest
    {
        private static LevelManager Levels => MonoSingleton<LevelManager>.Instance;

        /// <summary>
        /// Opens the challenge menu and presses the level's cell.
        /// </summary>
        private void PlayLevel(int index)
        {
            // The home menu's challenge button opens the menu directly; when that button is not
            // there because a level is running, the game is paused and quit first. One of the two
            // paths must click through or the test fails.
            Assert.True(Click("OnChallengeModePressed") || (Click("OnPausePressed") && Click("Quit")));
            // The level is chosen on the menu object itself, not through a host click, and half a
            // second of frames lets the board build.
            Object.FindObjectOfType<ChallengeMenu>().LevelSelected(index);
            Run("wait 0.5");
        }

        /// <summary>
        /// The level's cells as the pegs they make: type (a turning cell spins), column, row and value.
        /// </summary>
        private static string[] Cells(int index) => Levels.GetLevelFromIndex(index).cells
            .Select(c => (c.rotationalDirection != 0 ? PegSpawner.TypeOfPegs.SPINNING : (PegSpawner.TypeOfPegs)c.cellType) + " " + c.positionX + "," + c.positionY + " " + c.value)
            .OrderBy(s => s).ToArray();

        private static string[] Board() => Pegs().Select(p => p.GetPegType() + " " + p.GetPosX() + "," + p.GetPosY() + " " + p.GetValue()).OrderBy(s => s).ToArray();

        /// <summary>
        /// A ball hits each killable peg as often as its value.
        /// </summary>
        private void BreakAllBlocks()
        {
            // Fire runs first so that Balls() has a ball to use. Each killable peg then gets one
            // contact per point of its value, so a peg of value 3 takes three contacts from the
            // first ball.
            Fire();
            foreach (Peg peg in Pegs().Where(p => p.IsKillable()))
                for (int hits = peg.GetValue(); hits > 0; hits--)
                    Engine.Contact(Balls()[0], peg.gameObject);
            Run("wait 1");
        }

        [Fact]
        public void AChallengeLevelsPegsAndForceFieldsAreItsCells()
        {
            BootReturningPlayer();
            // Level 2 is recorded as completed so that the menu also lets this player open levels
            // 1 and 2, not only level 0.
            MonoSingleton<SaveHelpers>.Instance.ChallengeCompleted(2);
            foreach (int index in new[] { 1, 2 })
            {
                PlayLevel(index);
                Assert.Equal(Cells(index), Board());
                // The cannon loads as many balls as the level document's cannon_balls.
                Assert.Equal(Levels.GetLevelFromIndex(index).cannon_balls, GameManager.Instance.GetLevel().GetCannonController().GetGameBallsCount());
            }
        }

        [Fact]
        public void BreakingTheLastBlockWinsXPAndStartsTheUnlockedNextLevel_AReplayShowsNoFTUEAndGivesNoXP()
        {
            BootReturningPlayer();
            PlayLevel(0);
            // The first play of a level shows the challenge FTUE, which must be dismissed before
            // the balls can be fired.
            Assert.True(Click("OnContinuePressed")); // the challenge FTUE
            BreakAllBlocks();
            Assert.NotNull(Object.FindObjectOfType<ChallengeWonMenu>());
            Assert.Equal(Levels.GetLevelFromIndex(0).xpEarned, MonoSingleton<XPManager>.Instance.GetXP());
            // Winning level 0 raises the saved highest challenge level to 2, so the won menu's
            // next-level button leads to level 1.
            Assert.Equal(2, MonoSingleton<SaveHelpers>.Instance.HighestChallengeLevel());
            Assert.True(Click("OnNextLevelPressed"));
            Run("wait 0.5");
            Assert.Equal(1, Levels.GetCurrentLevel());
            Assert.Equal(Cells(1), Board());

            PlayLevel(0);
            // A replay of a level already won does not show the FTUE again, so no continue click
            // is needed here.
            Assert.Null(Object.FindObjectOfType<ChallengeFTUE>());
            BreakAllBlocks();
            Assert.NotNull(Object.FindObjectOfType<ChallengeWonMenu>());
            // XP still equals one win's xpEarned, so the replay adds nothing.
            Assert.Equal(Levels.GetLevelFromIndex(0).xpEarned, MonoSingleton<XPManager>.Instance.GetXP());
        }

        [Fact]
        public void PegsReachingTheDeathHeightLoseAndRetryStartsTheLevelAgain()
        {
            BootReturningPlayer();
            PlayLevel(0);
            Assert.True(Click("OnContinuePressed"));
            // At most eight rounds are played, and the loop stops as soon as the challenge
            // game-over screen exists; the assert after it fails if the pegs never reached the
            // death height.
            for (int round = 0; round < 8 && Object.FindObjectOfType<GameOverChallenge>() == null; round++)
                PlayRound();
            Assert.NotNull(Object.FindObjectOfType<GameOverChallenge>());
            Assert.Null(Object.FindObjectOfType<ChallengeWonMenu>());
            Assert.True(Click("OnRetryPressed"));
            Run("wait 0.5");
            // Retry rebuilds the board from level 0's cells, the same as a fresh start.
            Assert.Equal(Cells(0), Board());
        }
    }
}
