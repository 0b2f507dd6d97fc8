using Core.Utils;
using Evrario;
using Host;
using PlinkoServerObject;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// Cross-promotion of other games (J37): the list from the server stand-in, shown by the screens' ambient promotion.
    /// </summary>
    public class CrossPromotionTests : ServerTest
    {
        public override void Dispose()
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            base.Dispose();
        }

        /// <summary>
        /// A boot of what the promotion needs (as Bootstrap starts it), until the list has come; the app before it quits.
        /// </summary>
        private static void Boot()
        {
            Engine.Quit();
            Engine.Reset();
            Start();
            CrossPromotionManager.Instance.Touch();
            RunUntil(() => CrossPromotionManager.Instance.GetLocationSettings(CrossPromotionLocations.AMBIENT) != null);
        }

        /// <summary>
        /// The ambient promotion as the home screen places it, left to start.
        /// </summary>
        private static CrossPromotionAmbient PlaceAmbient()
        {
            CrossPromotion prefab = Scene.Prefab<CrossPromotion>("CrossPromotionAmbient");
            prefab.gameObject.AddComponent<CrossPromotionAmbient>();
            Scene.Complete(prefab.gameObject);
            CrossPromotionAmbient ambient = Object.Instantiate(prefab.gameObject).GetComponent<CrossPromotionAmbient>();
            ambient.Init(CrossPromotionLocations.AMBIENT, "home");
            Engine.Advance(0.1f);
            return ambient;
        }

        private static bool Shown(CrossPromotionAmbient ambient) => ambient.transform.Find("m_content").gameObject.activeSelf;

        /// <summary>
        /// Hides and shows the promotion again, as leaving and coming back to its screen does.
        /// </summary>
        private static void ShowAgain(CrossPromotionAmbient ambient)
        {
            ambient.gameObject.SetActive(false);
            ambient.gameObject.SetActive(true);
        }

        [Fact]
        public void TheAmbientPromotionShowsOpensItsGameWhenPressedAndHidesOffline()
        {
            Boot();
            CrossPromotionAmbient ambient = PlaceAmbient();
            Assert.True(Shown(ambient));
            RunUntil(() => ambient.transform.Find("m_image").GetComponent<RawImage>().texture != null);
            ambient.PressedButton();
            Assert.Equal("https://store.example/tens", Application.lastOpenedURL);

            Application.internetReachability = NetworkReachability.NotReachable;
            ShowAgain(ambient);
            Assert.False(Shown(ambient));

            // One placed while offline shows once the device is back online.
            CrossPromotionAmbient placedOffline = PlaceAmbient();
            Assert.False(Shown(placedOffline));
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ShowAgain(placedOffline);
            Assert.True(Shown(placedOffline));
        }

        [Fact]
        public void ALocationWhoseBootsBetweenRuleIsNotMetHidesThePromotion()
        {
            // The data's ambient location shows on the first boot, then skips two boots (bootsBetween 2).
            bool[] shown = new bool[4];
            for (int boot = 0; boot < shown.Length; boot++)
            {
                Boot();
                shown[boot] = Shown(PlaceAmbient());
            }
            Assert.Equal(new[] { true, false, false, true }, shown);
        }

        [Fact]
        public void EachShowingMovesTheLocationOnToItsNextAd()
        {
            Boot();
            CrossPromotionAmbient ambient = PlaceAmbient();
            string[] opened = new string[3];
            for (int showing = 0; showing < opened.Length; showing++)
            {
                ambient.PressedButton();
                opened[showing] = Application.lastOpenedURL;
                ShowAgain(ambient);
            }
            Assert.Equal(new[] { "https://store.example/tens", "https://store.example/blocks", "https://store.example/tens" }, opened);
        }
    }
}
