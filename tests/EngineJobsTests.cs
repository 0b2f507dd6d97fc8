using UnityEngine;
using Xunit;

namespace Plinko.Tests
{
    public class EngineJobsTests : GameTest
    {
        [Fact]
        public void TimeScaleIndependentAnimationRunsWhileTheGameIsPaused()
        {
            var go = new GameObject("spinner");
            go.AddComponent<Animator>();
            var anim = go.AddComponent<TimeScaleIndependentAnimation>();
            Time.timeScale = 0f;
            bool finished = false;
            anim.Play("TickRipple", () => finished = true);
            Engine.Advance(0.25f);
            Assert.True(anim.IsPlaying);
            Assert.False(finished);
            Engine.Advance(0.4f);
            Assert.True(finished);
            Assert.False(anim.IsPlaying);
        }

        [Fact]
        public void AutoDestroyRemovesItsObjectAfterItsLifetime()
        {
            var go = new GameObject("effect");
            go.AddComponent<AutoDestroy>().lifetime = 1f;
            Engine.Advance(0.9f);
            Assert.True(go != null);
            Engine.Advance(0.2f);
            // go == null uses Unity's overloaded equality, which is true for a destroyed object.
            Assert.True(go == null);
            Assert.Null(GameObject.Find("effect"));
        }
    }
}
