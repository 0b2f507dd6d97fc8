// The boot scene and the prefabs of the screens and popups, as the game's scene and prefab files
// would hold them: each prefab carries the project's real components (no art), with buttons for
// its handlers and the links to other prefabs set.
using Core.Utils;
using Core.XP;
using UI;
using UI.Popups;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the game's boot content: RegisterPrefabs registers each screen, popup and cell prefab
    /// under a path, and Build runs that first, then the play and power-up builders, then wires the
    /// boot objects and passes them to Engine.LoadScene.
    /// </summary>
    public static class BootScene
    {
        /// <summary>
        /// Registers every screen and popup prefab that the game loads by path or links to.
        /// </summary>
        public static void RegisterPrefabs()
        {
            // The cell and cross-promotion prefabs come first because later registrations link to
            // them: ChallengeMenu takes levelCell, Category takes itemCell, CustomiseScreen takes
            // category, and HomeMenu and ChallengeWonMenu take crossPromotion.
            GameObject levelCell = Scene.Register<LevelSelectCell>("Prefabs/Cells/LevelSelectCell", cell => cell.gameObject.AddComponent<Animator>()).gameObject;
            GameObject itemCell = Scene.Register<PlinkoInventoryItemCell>("Prefabs/Cells/InventoryItemCell").gameObject;
            GameObject category = Scene.Register<Category>("Prefabs/Cells/Category", c => Scene.Set(c, "m_itemCellGO", itemCell)).gameObject;
            GameObject customiseFtue = Scene.Register<CustomiseFTUE>("Prefabs/FTUE/CustomiseFTUE").gameObject;
            // The ambient cross-promotion prefab is a CrossPromotion with a CrossPromotionAmbient
            // beside it on the same object.
            GameObject crossPromotion = Scene.Register<Evrario.CrossPromotion>("Prefabs/CrossPromotion/CrossPromotionAmbient", c => c.gameObject.AddComponent<CrossPromotionAmbient>()).gameObject;

            Scene.Register<LoadingScreen>("Prefabs/Screens/LoadingScreen");
            // HomeMenu holds its settings popup, rating popup and customise button as children
            // inside the prefab, not as separate prefabs.
            Scene.Register<HomeMenu>("Prefabs/Screens/HomeMenu", home =>
            {
                SettingsPopUp settings = Scene.Child(home.transform, "Settings").AddComponent<SettingsPopUp>();
                // The toggle shows its state through the animator it finds beside it.
                GameObject toggle = Scene.Child(settings.transform, "AudioToggle");
                toggle.AddComponent<UIAnimator>();
                toggle.AddComponent<AudioToggle>();
                Scene.Complete(settings.gameObject);
                Scene.Complete(toggle);
                // Deactivated in the prefab, so the home menu opens with the settings hidden; the
                // menu keeps the GameObject, not the component, in m_Settings.
                settings.gameObject.SetActive(false);
                Scene.Set(home, "m_Settings", settings.gameObject);
                // The ambient and feature model fields both take the same cross-promotion prefab.
                Scene.Set(home, "m_crossPromoAmbientModel", crossPromotion);
                Scene.Set(home, "m_crossPromoFeatureModel", crossPromotion);
                RatingWidget rating = Scene.Child(home.transform, "RatingPopUp").AddComponent<RatingWidget>();
                Scene.Complete(rating.gameObject);
                // Hidden like the settings; this child is separate from the standalone RatePopUp
                // prefab registered below.
                rating.gameObject.SetActive(false);
                Scene.Set(home, "m_ratingPopUp", rating.gameObject);
                CustomiseButton customise = Scene.Child(home.transform, "CustomiseButton").AddComponent<CustomiseButton>();
                Scene.Set(customise, "m_ftue", customiseFtue);
                // The screen name is looked up in PlinkoScreenManager.ScreenNames at the
                // CUSTOMIZATION_SCREEN index, so the button holds whatever name that table gives.
                Scene.Set(customise, "m_customiseScreenName", PlinkoScreenManager.ScreenNames[(int)PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN]);
                Scene.Complete(customise.gameObject);
            });
            Scene.Register<ChallengeMenu>("Prefabs/Screens/ChallengeMenu", menu => Scene.Set(menu, "m_LevelSelectPrefab", levelCell));
            Scene.Register<PlinkoCustomiseScreen>("Prefabs/Screens/CustomiseScreen", screen => Scene.Set(screen, "m_catagoryGO", category));
            Scene.Register<GameplayScreen>("Prefabs/Screens/GameScreen");
            Scene.Register<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            // These two register under their classes' own PREFAB_NAME constants, so the path is
            // whatever those constants hold.
            Scene.Register<PopupForceUpgrade>(PopupForceUpgrade.PREFAB_NAME);
            Scene.Register<LoadingSpinnerWidget>(LoadingSpinnerWidget.PREFAB_NAME);
            Scene.Register<GameOverChallenge>("Prefabs/Menus/GameOverChallenge");
            Scene.Register<ChallengeWonMenu>("Prefabs/Menus/ChallengeWonMenu", menu => Scene.Set(menu, "m_crossPromoAmbientModel", crossPromotion));
            // GameManager's m_ratePopUpPrefab is loaded from this path in Build.
            Scene.Register<RatingWidget>("Prefabs/PopUps/RatePopUp");
            // The interstitial is a plain PopupBase with a CrossPromotion added, under the path in
            // CrossPromotionInterstitialPopup.PREFAB_NAME.
            Scene.Register<PopupBase>(Evrario.CrossPromotionInterstitialPopup.PREFAB_NAME, popup => popup.gameObject.AddComponent<Evrario.CrossPromotion>());
            Scene.Register<Evrario.CrossPromotion>(Evrario.CrossPromotionBanner.PREFAB_NAME);
            Scene.Register<Evrario.Market.SpecialOfferPopup>("Prefabs/Popups/SpecialOfferPopup");
        }

        /// <summary>
        /// Builds the boot scene (canvas, camera, audio, Bootstrap and GameManager with their links) and loads it.
        /// </summary>
        public static void Build()
        {
            // Order matters: GamePrefabs.Register and PowerUpPrefabs.Register load the GameScreen
            // and ChallengeWonMenu prefabs by path and edit them, so the screens must be
            // registered before they run.
            RegisterPrefabs();
            GamePrefabs.Register();
            PowerUpPrefabs.Register();
            Scene.AudioManager();
            // The theme manager's GameObject is handed to Bootstrap below.
            InventoryItemThemeManager themeManager = Scene.ThemeManager();

            // BuildingPrefab is held true only while the canvas, GameManager and Bootstrap are
            // made and wired, and set back to false before LoadScene.
            Engine.BuildingPrefab = true;
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
            // SetUp copies the play prefabs that GamePrefabs.Register built and adds the Levels,
            // Balls, camera and PegSpawner children to this GameManager.
            GamePrefabs.SetUp(gameManager);
            Scene.Set(gameManager, "m_canvas", canvas);
            // These loads use the paths RegisterPrefabs registered, which is why that call comes
            // first.
            Scene.Set(gameManager, "m_prefabHomeMenu", Resources.Load<GameObject>("Prefabs/Screens/HomeMenu"));
            Scene.Set(gameManager, "m_prefabChallenge", Resources.Load<GameObject>("Prefabs/Screens/ChallengeMenu"));
            Scene.Set(gameManager, "m_prefabGameOverChallenge", Resources.Load<GameObject>("Prefabs/Menus/GameOverChallenge"));
            Scene.Set(gameManager, "m_prefabChallengeWon", Resources.Load<GameObject>("Prefabs/Menus/ChallengeWonMenu"));
            Scene.Set(gameManager, "m_ratePopUpPrefab", Resources.Load<GameObject>("Prefabs/PopUps/RatePopUp"));
            Bootstrap bootstrap = new GameObject("Bootstrap").AddComponent<Bootstrap>();
            Scene.Set(bootstrap, "m_canvas", canvas);
            Scene.Set(bootstrap, "m_themeManager", themeManager.gameObject);
            Engine.BuildingPrefab = false;

            // The FTUE manager is passed with the three boot objects, so the scene load brings all
            // four live together.
            Engine.LoadScene(canvas.gameObject, gameManager.gameObject, bootstrap.gameObject, PowerUpPrefabs.FTUEManager());
        }
    }
}
