using Core.Utils;
using Host;
using UI;
using UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>The small helpers that prefabs carry (J54).</summary>
    public class PrefabHelperTests : GameTest
    {
        [Fact]
        public void TheForcedUpgradePopupSpinnerAnimationSoundAndAutoDestroyDoTheirParts()
        {
            Scene.Register<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME);
            PopupForceUpgrade popup = PopupBase.ShowPopup<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME);
            Assert.True(PopupBase.IsTherePopupActive());
            popup.transform.Find("OnUpgradePressed").GetComponent<Button>().Press();
            Assert.Equal("https://downloads.example/index.html", Application.lastOpenedURL);

            LoadingSpinnerWidget spinner = new GameObject("Spinner").AddComponent<LoadingSpinnerWidget>();
            spinner.RequestSent();
            Engine.Advance(0.1f);
            Assert.True(spinner.gameObject.activeSelf);
            Assert.False(spinner.IsActive());
            Engine.Advance(0.2f);
            Assert.True(spinner.IsActive());
            Assert.True(spinner.RequestReceived());
            Assert.False(spinner.gameObject.activeSelf);

            // An animation's sound event finds its clip by name (the stand-in's one-shots leave no trace to check).
            Scene.AudioManager();
            Engine.Frame(Engine.FrameTime);
            new GameObject("Animated", typeof(AnimAudio)).SendMessage("AnimEventPlaySound", "MENU_START");

            AutoDestroy effect = new GameObject("Effect").AddComponent<AutoDestroy>();
            effect.lifetime = 0.5f;
            Engine.Advance(0.4f);
            Assert.True(effect != null);
            Engine.Advance(0.2f);
            Assert.True(effect == null);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
