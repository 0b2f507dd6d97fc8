/*
 * Two prefab helpers are checked in one test. The forced-upgrade popup is registered with the
 * scene and shown through PopupBase, and its upgrade button opens a download page. The loading
 * spinner stays on screen but reports inactive for a short time after a request is sent.
 */
using Core.Utils;
using Host;
using UI;
using UI.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// The small helpers that prefabs carry (J54).
    /// </summary>
    public class PrefabHelperTests : GameTest
    {
        [Fact]
        public void TheForcedUpgradePopupAndTheLoadingSpinnerDoTheirParts()
        {
            Scene.Register<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME);
            PopupForceUpgrade popup = PopupBase.ShowPopup<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME);
            Assert.True(PopupBase.IsTherePopupActive());
            popup.transform.Find("OnUpgradePressed").GetComponent<Button>().Press();
            Assert.Equal("https://downloads.example/index.html", Application.lastOpenedURL);

            LoadingSpinnerWidget spinner = new GameObject("Spinner").AddComponent<LoadingSpinnerWidget>();
            spinner.RequestSent();
            // After 0.1 s the object is enabled but IsActive is still false; by 0.3 s in total it
            // reports active, and RequestReceived returns true and hides the object.
            Engine.Advance(0.1f);
            Assert.True(spinner.gameObject.activeSelf);
            Assert.False(spinner.IsActive());
            Engine.Advance(0.2f);
            Assert.True(spinner.IsActive());
            Assert.True(spinner.RequestReceived());
            Assert.False(spinner.gameObject.activeSelf);

            Assert.Empty(Engine.Exceptions);
        }
    }
}
