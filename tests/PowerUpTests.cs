using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Plinko.Tests
{
    /// <summary>
    /// Endless-mode power-ups through the host: the offer, its video and pick, and their effects.
    /// </summary>
    public class PowerUpTests : HostPlayTest
    {
        private static List<int> Heights() => Pegs().Select(peg => peg.GetPosY()).OrderBy(y => y).ToList();

        /// <summary>
        /// A returning player's run: its first power-up offer, unlocked by a video, spins the wheel on
        /// these weights of the power-ups (the server's, for any number of uses) until it stops.
        /// </summary>
        private void SpinTheWheel(float[] weights)
        {
            BootReturningPlayer();
            foreach (PlinkoServerObject.PlinkoGameSettings.PowerUpProbabilities row in PlinkoGameSettingsManager.Instance.GetGameSettings().powerUpSettings.probabilities)
                row.turnProbabilities = weights;
            Assert.True(Click("OnPlayPressed"));

            GameEvents.SendPowerUpWonEvent();
            Assert.True(Click("OnContinuePressed")); // the power-up FTUE
            Assert.True(Click("OnUsePowerUpPressed"));
            Assert.True(Click("OnConfirmPressed"));
            Run("wait 4");
        }

        [Fact]
        public void AnOfferUnlockedByAVideoGivesThePickedNoBudgeWhichJamsThePegsForItsRound()
        {
            // All on the last power-up: the wheel lands on NO_BUDGE.
            SpinTheWheel(new float[] { 0, 0, 0, 0, 0, 0, 1 });
            Assert.True(Click("OnUsePowerupPressed"));
            Assert.Null(Object.FindObjectOfType<PowerUpAvailable>());
            Assert.Equal("No Budge", GameObject.Find("m_title").GetComponent<Text>().text);
            Assert.True(Click("OnContinuePressed"));

            List<int> heights = Heights();
            PlayRound();
            Assert.Equal(2, GameManager.Instance.GetRoundNumber());
            Assert.Equal(heights, Heights());
            PlayRound();
            Assert.NotEqual(heights, Heights());

            // The next offer: no FTUE now, and with no ad ready the power-up is given anyway.
            IronSource.TestAgent.SetRewardedVideoReadyForTest(false);
            GameEvents.SendPowerUpWonEvent();
            Assert.Null(Object.FindObjectOfType<PowerUpFTUE>());
            Assert.True(Click("OnUsePowerUpPressed"));
            Assert.NotNull(Object.FindObjectOfType<PowerUpSelectionSpinner>());
        }

        [Fact]
        public void SpinAgainPlaysAVideoAndSpinsWithoutThePowerUpTheWheelLandedOn()
        {
            // Two power-ups weigh: after one spin again only the other is left.
            SpinTheWheel(new float[] { 0, 0, 0, 0, 0, 1, 1 });
            int videos = 0;
            Core.Events.AdEvents.RewardAdShown += () => videos++;
            Transform wheel = GameObject.Find("Wheel").transform;
            Quaternion landed = wheel.localRotation;

            Assert.True(Click("OnSpinAgainPressed"));
            Run("wait 4");
            Assert.Equal(1, videos);
            Assert.NotEqual(landed, wheel.localRotation);
            Assert.False(Click("OnSpinAgainPressed"));
            Assert.True(Click("OnUsePowerupPressed"));
        }

        [Fact]
        public void TheExplosiveBallBreaksThePegsWithinItsRadius()
        {
            BootReturningPlayer();
            Assert.True(Click("OnPlayPressed"));
            GameEvents.SendPowerUpSelectedEvent(GameManager.PowerUpType.CANNON_EXPLOSIVE);
            Assert.True(Click("OnContinuePressed")); // its description FTUE
            Fire();

            // The ball lands on the leftmost peg.
            GameObject ball = Balls()[0];
            Assert.NotNull(ball.GetComponent<ExplosiveBall>());
            Peg target = Pegs().OrderBy(peg => peg.transform.position.x).First();
            ball.transform.position = target.transform.position;
            float reach = PlinkoGameSettingsManager.Instance.GetGameSettings().ballSettings.explosiveRadius + 0.5f; // to the peg's edge
            ILookup<bool, Peg> within = Pegs().ToLookup(peg => (peg.transform.position - ball.transform.position).magnitude <= reach);
            Engine.Contact(ball, target.gameObject);
            Run("wait 1");

            Assert.Contains(target, within[true]);
            Assert.All(within[true], peg => Assert.True(peg == null));
            Assert.All(within[false], peg => Assert.False(peg == null));
            Assert.True(ball == null);
        }
    }
}
