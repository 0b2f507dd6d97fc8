using System;
using System.Linq;
using Core.Ads;
using Core.Events;
using Core.Utils;
using Core.XP;
using Evrario.Market;
using EvrarioObjects;
using PlinkoServerObject;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Plinko.Tests
{
    /// <summary>
    /// Products, bank, inventory, buying and equipping, "No Ads", offers and ads, against the stand-ins.
    /// </summary>
    public class MarketTests : ServerTest
    {
        /// <summary>
        /// Set by the InventoryFetched event and cleared at each StartGame, so each wait ends on
        /// this boot's fetch and not an earlier one.
        /// </summary>
        private bool m_inventoryFetched;

        public MarketTests()
        {
            // PlatformStore and IronSource keep static state between tests, so they are reset
            // first; the store then does not pay unless a test calls SetPaysForTest(true).
            PlatformStore.ResetForTest();
            IronSource.ResetForTest();
            InventoryEvents.InventoryFetched += OnInventoryFetched;
        }

        public override void Dispose()
        {
            // Unsubscribed before the base Dispose resets the engine and clears the static events.
            InventoryEvents.InventoryFetched -= OnInventoryFetched;
            base.Dispose();
        }

        private void OnInventoryFetched() => m_inventoryFetched = true;

        /// <summary>
        /// What Bootstrap and the loading screen start: server, player, settings, then the market and ads.
        /// </summary>
        private void StartGame()
        {
            m_inventoryFetched = false;
            Start();
            Host.Scene.AudioManager();
            // Game settings must have arrived before the theme manager, ads, products and bank are
            // started.
            RunUntil(() => PlinkoGameSettingsManager.Instance.GetGameSettings() != null);
            UnityEngine.Object.Instantiate(Host.Scene.ThemeManager());
            AdsManager.Instance.Touch();
            ProductManager.Instance.RegisterProducts(new PlinkoProducts());
            BankManager.Instance.Touch();
            // The wait covers the inventory event, a positive coin balance and a localized No Ads
            // price, so every test starts with the bank, the items and the store prices in place.
            RunUntil(() => m_inventoryFetched && InventoryItemManager.Instance.GetInventoryItems() != null
                && BankManager.Instance.GetCurrencyBalance("coins") > 0 && ProductManager.Instance.GetNoAdsProduct()?.localizedPrice != null);
        }

        /// <summary>
        /// Quits the app and starts it again on the same device.
        /// </summary>
        private void Restart()
        {
            // Quit runs before Reset, so the app's quit handling happens before the scene is
            // cleared; StartGame then boots again on the same data folder.
            Engine.Quit();
            Engine.Reset();
            StartGame();
        }

        private static ProductManager.PurchaseResult? BuyNoAds()
        {
            // The purchase callback may come on a later frame, so the result is polled with
            // RunUntil.
            ProductManager.PurchaseResult? result = null;
            ProductManager.Instance.BuyNoAds((product, r) => result = r);
            RunUntil(() => result != null);
            return result;
        }

        [Fact]
        public void TheMarketIsFetchedAtStart()
        {
            StartGame();
            Assert.Equal(300, BankManager.Instance.GetCurrencyBalance("coins"));
            Assert.Equal(new[] { "ball_default", "ball_blue" }, InventoryItemManager.Instance.GetInventoryItemsByCategory("ball").ConvertAll(item => item.code));
            Assert.Equal("ballblast_noads_2", ProductManager.Instance.GetNoAdsProduct().code);
            Assert.Equal("$0.99", ProductManager.Instance.GetNoAdsProduct().localizedPrice);
            Assert.True(AdsManager.Instance.GetAdsEnabled());
        }

        [Fact]
        public void AnItemBoughtOnTheCustomiseScreenIsEquippedAndKeptAcrossARestart()
        {
            var host = new Host.GameHost();
            // A relaunch through the host: quitting, resetting the engine and building the scene
            // again on the same device folder.
            void Relaunch()
            {
                Engine.Quit();
                Engine.Reset();
                host.BuildScene();
            }
            host.BuildScene();
            RunUntil(() => PlayerHandler.Instance.HasAuthPlayer());
            // The tutorial is marked done before the relaunch, so the second boot reaches the home
            // menu instead of first play.
            SaveHelpers.Instance.SetTutorialComplete();
            Relaunch();
            RunUntil(() => UI.ScreenManager.Instance.GetScreens().Exists(screen => screen.name == "HomeMenu(Clone)") && InventoryItemManager.Instance.GetInventoryItems() != null);
            host.Execute(new[] { "click", "OnCustomisePressed" }, System.IO.TextWriter.Null);
            // The customise screen lists six item cells.
            Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<InventoryItemCell>().Length);

            // The bank is fetched at boot, so the first press buys.
            InventoryItemCell blue = Array.Find(UnityEngine.Object.FindObjectsOfType<InventoryItemCell>(), cell => cell.GetComponentInChildren<UnityEngine.UI.Text>().text == "Blue");
            // The press must wait for the fetched balance, otherwise it would be refused for lack
            // of coins.
            RunUntil(() => BankManager.Instance.GetCurrencyBalance("coins") == 300);
            blue.OnPressed();
            // Blue costs 100 coins here: the balance falls from 300 to 200 and the item is
            // equipped at once, before any server answer.
            Assert.Equal(200, BankManager.Instance.GetCurrencyBalance("coins"));
            Assert.Equal("ball_blue", InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory("ball").clientID);
            // No pending coins mutation means the spend has reached the server, so the server's
            // stored inventory and bank can now be read.
            RunUntil(() => Evrario.MutationHistoryManager.Instance.GetBankMutation("coins") == 0);
            string player = PlinkoServer.Instance.AuthDetails.authPlayerId;
            Assert.Equal(1, (int)m_server.Store.Get("inventory", player)["balances"]["ball_blue"]);
            Assert.Equal(200, (int)m_server.Store.Get("bank", player)["balances"]["coins"]);

            Relaunch();
            // The wait also covers the XP unlock, so the equipped ball is read only once ownership
            // has loaded after the relaunch.
            RunUntil(() => InventoryItemManager.Instance.GetInventoryItems() != null && BankManager.Instance.GetCurrencyBalance("coins") == 200
                && XPManager.Instance.HasUnlockedThisItem(InventoryItemManager.Instance.GetInventoryItem("ball_blue")));
            Assert.Equal("ball_blue", InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory("ball").clientID);
        }

        [Fact]
        public void AnItemThePlayerCannotAffordIsRefused()
        {
            StartGame();
            ProductManager.PurchaseResult? result = null;
            ProductManager.Instance.BuyProduct("background_space", (product, r) => result = r);
            // The refusal is synchronous: result is set before BuyProduct returns, with no wait,
            // and neither coins nor the unlock change.
            Assert.Equal(ProductManager.PurchaseResult.CANNOT_AFFORD, result);
            Assert.Equal(300, BankManager.Instance.GetCurrencyBalance("coins"));
            Assert.False(XPManager.Instance.HasUnlockedThisItem(InventoryItemManager.Instance.GetInventoryItem("background_space")));
        }

        [Fact]
        public void AProductOfTwoItemsGrantsBothAndReportsItsCostOnce()
        {
            StartGame();
            EvrarioObjects.Product bundle = ProductManager.Instance.GetProduct("cannon_gold");
            // The product's side effects are widened in memory to a second item, background_space,
            // while its first effect is kept.
            bundle.sideEffects = new[] { bundle.sideEffects[0], new EvrarioObjects.Product.SideEffect { relatedCode = "background_space", quantity = 1 } };
            ProductManager.PurchaseResult? result = null;
            ProductManager.Instance.BuyProduct(bundle, (product, r) => result = r);
            Assert.Equal(ProductManager.PurchaseResult.SUCCESS, result);
            // The balance falls once, from 300 to 150, though the product grants two items.
            Assert.Equal(150, BankManager.Instance.GetCurrencyBalance("coins"));
            Assert.Equal(1, InventoryItemManager.Instance.GetPlayerInventoryQuantityOfInventoryItem(InventoryItemManager.Instance.GetInventoryItem("background_space")));

            // Flushing the session sends the batched analytics events to the server; across all
            // batches, exactly one evrario_purchase_spend event for cannon_gold must exist.
            Core.Analytics.Handler.FlushSession();
            RunUntil(() => m_server.Store.All("analytics").Count > 0);
            Assert.Single(m_server.Store.All("analytics").SelectMany(batch => batch["events"]),
                e => (string)e["event"] == "evrario_purchase_spend" && (string)e["params"]["product_code"] == "cannon_gold");
        }

        [Fact]
        public void NoAdsBoughtFromAPayingStoreTurnsAdsOffAndHidesTheButton()
        {
            StartGame();
            // The menu's button handler alone: the menu stays under an inactive parent, so its own set-up does not run.
            GameObject screens = new GameObject("Screens");
            screens.SetActive(false);
            GameObject menu = UnityEngine.Object.Instantiate(Host.Scene.Register<HomeMenu>("Prefabs/Screens/HomeMenu").gameObject, screens.transform);
            GameObject noAdsButton = menu.transform.Find("m_noAdsButton").gameObject;
            Assert.True(noAdsButton.activeSelf);
            // The store pays only from here on, so the press buys successfully.
            PlatformStore.SetPaysForTest(true);
            menu.transform.Find("OnNoAdsPressed").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            // The button hides on a later frame, once the purchase completes.
            RunUntil(() => !noAdsButton.activeSelf);
            Assert.True(ProductManager.Instance.HasPurchasedNoAds());
            Assert.False(AdsManager.Instance.GetAdsEnabled());
            // With ads off, an interstitial at the game-over retry location is refused.
            Assert.False(AdsManager.Instance.TryToShowInterstitial(GameSettingsUtils.INTERSTITIAL_GAME_OVER_RETRY));
        }

        [Fact]
        public void NoAdsFailsWhenTheStoreIsNotPaid()
        {
            StartGame();
            // The store does not pay by default after the reset in the constructor, so the
            // purchase reports ERROR.
            Assert.Equal(ProductManager.PurchaseResult.ERROR, BuyNoAds());
            Assert.False(ProductManager.Instance.HasPurchasedNoAds());
            Assert.True(AdsManager.Instance.GetAdsEnabled());
            // The failed purchase leaves no no_ads balance in the server's inventory.
            Assert.Null(m_server.Store.Get("inventory", PlinkoServer.Instance.AuthDetails.authPlayerId)["balances"]["no_ads"]);
        }

        [Fact]
        public void AnInterstitialIsNotShownBeforeItsStartDelay()
        {
            StartGame();
            // The settings' location rule is installed as AdsManager's check, so the start delay
            // and game counts apply.
            AdsManager.Instance.SetCanShowIntersitialAtLocationDelegate(GameSettingsUtils.Instance.CanShowInterstitialAtLocation);
            AdsManager.Instance.LoadInterstitial();
            // Not the first session, and the endless games between interstitials have been played.
            SaveDataManager.SetInt("session_count", 2);
            SaveHelpers.Instance.SetEndlessGamesSinceInterstitial(2);
            RunUntil(() => AdsManager.Instance.IsInterstitialReady());
            // The start delay counts from the launch; the frames run so far count too, so it is set a minute ahead of now.
            PlinkoGameSettingsManager.Instance.GetGameSettings().adSettings.interstitialStartDelay = (long)(Time.realtimeSinceStartup * 1000) + 60000;

            bool finished = false;
            // A refused interstitial still calls its completion callback before returning.
            Assert.False(AdsManager.Instance.TryToShowInterstitial(GameSettingsUtils.INTERSTITIAL_GAME_OVER_RETRY, () => finished = true));
            Assert.True(finished);
            // After 61 seconds the delay set 60 seconds ahead has passed: the retry location
            // shows, while "interstitial_before_game_over" is still refused.
            Engine.Advance(61f);
            Assert.False(AdsManager.Instance.TryToShowInterstitial("interstitial_before_game_over"));
            Assert.True(AdsManager.Instance.TryToShowInterstitial(GameSettingsUtils.INTERSTITIAL_GAME_OVER_RETRY));
        }

        [Fact]
        public void TheBannerLoadsUntilNoAdsIsBought()
        {
            int banners = 0;
            Action onBanner = () => banners++;
            // The handler is removed in finally, so a failing assert does not leave it on the
            // static event.
            IronSourceEvents.onBannerAdLoadedEvent += onBanner;
            try
            {
                StartGame();
                RunUntil(() => banners > 0);
                PlatformStore.SetPaysForTest(true);
                BuyNoAds();
                // After No Ads, turning banners off and on again loads no new banner within a
                // second.
                int before = banners;
                AdsManager.Instance.EnableBannerAds(false);
                AdsManager.Instance.EnableBannerAds(true);
                Engine.Advance(1f);
                Assert.Equal(before, banners);
            }
            finally
            {
                IronSourceEvents.onBannerAdLoadedEvent -= onBanner;
            }
        }

        [Fact]
        public void RestoringPurchasesGivesNoAdsBackToANewPlayer()
        {
            StartGame();
            PlatformStore.SetPaysForTest(true);
            BuyNoAds();

            // A new device (no saved player) with the same store account.
            Environment.SetEnvironmentVariable("PLINKO_DATA_PATH", System.IO.Path.Combine(DataPath, "new-device"));
            // Reset without Quit; with the data path moved, StartGame signs in as a new player who
            // does not own No Ads.
            Engine.Reset();
            StartGame();
            Assert.False(ProductManager.Instance.HasPurchasedNoAds());
            // A bare settings popup is made only to call its restore handler, which brings No Ads
            // back from the same store account.
            new GameObject("Settings").AddComponent<SettingsPopUp>().OnRestorePurchasesPressed();
            RunUntil(() => ProductManager.Instance.HasPurchasedNoAds());
            Assert.False(AdsManager.Instance.GetAdsEnabled());
        }

        [Fact]
        public void RewardedVideosReportFinishedSkippedAndFailed()
        {
            StartGame();
            // With no video ready the ad cannot be offered, and asking anyway reports Failed.
            IronSource.TestAgent.SetRewardedVideoReadyForTest(false);
            AdsManager.VideoResult? result = null;
            Action<AdsManager.VideoResult> onFinish = r => result = r;
            Assert.False(AdsManager.Instance.CanShowUserRequestedAd("endless_continue"));
            AdsManager.Instance.ShowUserRequestedAd(onFinish, "endless_continue");
            RunUntil(() => result != null);
            Assert.Equal(AdsManager.VideoResult.Failed, result);
            // The sound muted for the video comes back.
            Assert.True(Core.Audio.AudioManager.Instance.AudioEnabled);

            foreach (bool completes in new[] { true, false })
            {
                result = null;
                // A ready video that completes reports Finished; one that does not complete
                // reports Skipped.
                IronSource.TestAgent.SetRewardedVideoReadyForTest(true, completes);
                Assert.True(AdsManager.Instance.CanShowUserRequestedAd("endless_continue"));
                AdsManager.Instance.ShowUserRequestedAd(onFinish, "endless_continue");
                RunUntil(() => result != null);
                Assert.Equal(completes ? AdsManager.VideoResult.Finished : AdsManager.VideoResult.Skipped, result);
            }
        }

        /// <summary>
        /// The offer of the data ("offer-noads") shows at "location_endless_game_over" from the second boot on.
        /// </summary>
        private void SecondBoot()
        {
            // The offer popup's prefab is registered on each boot, here before the first and below
            // after the restart.
            Host.Scene.Register<SpecialOfferPopup>("Prefabs/Popups/SpecialOfferPopup");
            StartGame();
            // On the first boot the offer cannot show at this location yet.
            Assert.False(SpecialOfferManager.Instance.CanShowSpecialOfferAtLocation("location_endless_game_over"));
            Restart();
            Host.Scene.Register<SpecialOfferPopup>("Prefabs/Popups/SpecialOfferPopup");
            RunUntil(() => SpecialOfferManager.Instance.CanShowSpecialOfferAtLocation("location_endless_game_over"));
        }

        [Fact]
        public void ASpecialOfferShowsAtItsLocationWhenItsTriggersHold()
        {
            SecondBoot();
            // "level_select" is not this offer's location, so nothing shows there.
            Assert.False(SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("level_select"));
            Assert.True(SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("location_endless_game_over"));
            Assert.True(PopupBase.IsTherePopupActive());
            // Showing the offer once records one repeat for offer-noads in the saved data.
            Assert.Equal(1, SaveDataManager.GetInt("repeat_shown_count", "offer-noads", 0));
        }

        [Fact]
        public void ASpecialOfferWhoseProductIsBoughtIsNotShown()
        {
            SecondBoot();
            PlatformStore.SetPaysForTest(true);
            BuyNoAds();
            // Once No Ads is owned, its offer is not shown and no popup opens.
            Assert.False(SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("location_endless_game_over"));
            Assert.False(PopupBase.IsTherePopupActive());
        }
    }
}
