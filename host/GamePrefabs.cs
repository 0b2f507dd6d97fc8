// The host's part of the prefab files for play: the level (cannons, basket controller, walls,
// floor), the balls and the laser beam, each peg type, the baskets, and the pause, continue-offer,
// results and tutorial screens. One GameObject per prefab, carrying the game's own components; no
// art. Buttons call their screen's methods as the editor's persistent calls would.
using Core.Audio;
using UI;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds the play prefabs into static fields in Register, and SetUp later copies them into a
    /// GameManager; calling SetUp before Register would hand it null references.
    /// </summary>
    public static class GamePrefabs
    {
        /// <summary>
        /// Assigned only by Register and read by SetUp.
        /// </summary>
        public static GameObject Level { get; private set; }
        public static GameObject PauseMenu { get; private set; }
        public static GameObject LevelFinished { get; private set; }
        public static GameObject GameOverOpportunityMenu { get; private set; }
        public static GameObject Tutorial { get; private set; }

        /// <summary>
        /// A single VFX object fills every ball and peg burst field.
        /// </summary>
        private static GameObject s_vfx;
        /// <summary>
        /// The special pegs stay here for SetUp to give the PegSpawner; round and square pegs are
        /// registered under paths instead and not kept.
        /// </summary>
        private static GameObject s_pegSpinning, s_pegSlow, s_pegDeath, s_pegShrink, s_forcefield;

        /// <summary>
        /// Builds the play prefabs; the standard pegs go under the paths that PegSettings names. Call it
        /// after the screens are registered: it gives the game screen its round panel.
        /// </summary>
        public static void Register()
        {
            Scene.Building(() =>
            {
                // s_vfx must exist before any Peg or Ball call, since those copy it into their VFX
                // fields; made later, they would get null.
                s_vfx = new GameObject("VFX");
                s_vfx.AddComponent<AutoDestroy>().lifetime = 1f;

                // The bool picks the collider: true gives a CircleCollider2D, false a
                // BoxCollider2D.
                Engine.RegisterPrefab("Prefabs/Pegs/PegRound", Peg<Peg>("PegRound", true));
                Engine.RegisterPrefab("Prefabs/Pegs/PegSquare", Peg<Peg>("PegSquare", false));
                s_pegSpinning = Peg<PegSpinner>("PegSpinning", false);
                // Finds the "Text" child that Peg<T> creates; if Peg<T> named that child
                // differently, Find would return null and .gameObject would throw.
                Scene.Set(s_pegSpinning.GetComponent<PegSpinner>(), "m_textObject", s_pegSpinning.transform.Find("Text").gameObject);
                s_pegSlow = Peg<SlowPeg>("PegSlow", false);
                // The slow peg gets a 1.5 by 1.5 trigger child named SlowExit that carries
                // SlowPegExitCol.
                Trigger(s_pegSlow.transform, "SlowExit", "Untagged", new Vector2(1.5f, 1.5f)).AddComponent<SlowPegExitCol>();
                s_pegDeath = Peg<DeathPeg>("PegDeath", false);
                s_pegShrink = Peg<ShrinkPeg>("PegShrink", true);
                s_forcefield = Peg<Forcefield>("Forcefield", false);
                // Peg<T> tags every peg "PEG"; the forcefield is set back to "Untagged" so it does
                // not share that tag.
                s_forcefield.tag = "Untagged";

                // Built after the pegs because its balls read s_vfx.
                Level = BuildLevel();
                PauseMenu = BuildPauseMenu();
                LevelFinished = BuildLevelFinished();
                GameOverOpportunityMenu = Scene.Prefab<GameOverVideoOpportunityMenu>("GameOverVideoOpportunityMenu", menu =>
                {
                    // Each button is bound by the menu's method name and the child name it appears
                    // under.
                    Scene.Button(menu, "OnContinueWithVideoPressed", "ContinueWithVideo");
                    Scene.Button(menu, "OnWantsGameOverPressed", "NoThanks");
                }).gameObject;
                Tutorial = new GameObject("Tutorial");
                Tutorial.AddComponent<Tutorial>();

                // The game screen's round panel plays its own "NewLevel" state, whose event sets the number.
                GameObject gameScreen = Resources.Load<GameObject>("Prefabs/Screens/GameScreen");
                // Edits the GameScreen prefab already registered, so BootScene.RegisterPrefabs
                // must have run first.
                GameObject panel = Scene.Child(gameScreen.transform, "LevelNumberPanel");
                panel.AddComponent<Animator>();
                LevelNumberPanel levelNumber = panel.AddComponent<LevelNumberPanel>();
                // The Animator is added before the UIAnimator, so both sit on the panel object.
                Scene.Set(levelNumber, "m_animator", panel.AddComponent<UIAnimator>());
                Scene.Set(gameScreen.GetComponent<GameplayScreen>(), "m_levelNumberPanel", levelNumber);
            });
        }

        /// <summary>
        /// Sets GameManager's play prefabs and gives it what the boot scene holds beside it: the peg
        /// spawner with its peg prefabs, the level and ball roots and the camera. Call it on the
        /// GameManager prefab, before it is instantiated.
        /// </summary>
        public static void SetUp(GameManager manager)
        {
            // These five read the properties Register set, so Register must have run.
            Scene.Set(manager, "m_prefabLevel", Level);
            Scene.Set(manager, "m_prefabPauseMenu", PauseMenu);
            Scene.Set(manager, "m_prefabLevelFinished", LevelFinished);
            Scene.Set(manager, "m_prefabGameOverOpportunityMenu", GameOverOpportunityMenu);
            Scene.Set(manager, "m_prefabTutorial", Tutorial);

            Scene.Building(() =>
            {
                // The Levels and Balls roots, the camera and the spawner are made as children of
                // the manager passed in.
                Scene.Set(manager, "m_levelsRoot", Scene.Child(manager.transform, "Levels").transform);
                Scene.Set(manager, "m_ballCont", Scene.Child(manager.transform, "Balls").transform);

                GameObject camera = Scene.Child(manager.transform, "Main Camera");
                camera.AddComponent<Camera>();
                Scene.Set(manager, "m_playerCamera", camera.AddComponent<PlayerCamera>());

                PegSpawner spawner = Scene.Child(manager.transform, "PegSpawner").AddComponent<PegSpawner>();
                Scene.Set(spawner, "m_pegContainer", Scene.Child(spawner.transform, "Pegs").transform);
                // The spawner starts with 3 peg rows.
                Scene.Set(spawner, "m_startPegRows", 3);
                Scene.Set(spawner, "m_prefabSpinningPeg", s_pegSpinning);
                Scene.Set(spawner, "m_prefabSlowPeg", s_pegSlow);
                Scene.Set(spawner, "m_prefabDeathPeg", s_pegDeath);
                Scene.Set(spawner, "m_prefabShrinkPeg", s_pegShrink);
                Scene.Set(spawner, "m_prefabForcefield", s_forcefield);
                Scene.Set(manager, "m_pegSpawner", spawner);
            });
        }

        private static GameObject BuildLevel()
        {
            GameObject level = new GameObject("Level");
            Level component = level.AddComponent<Level>();

            // Cannons sit at y 8, the same height as the HUDMarker set below.
            GameObject cannons = Scene.Child(level.transform, "Cannons", new Vector3(0f, 8f));
            // The ball prefabs are root objects, not children of the level, tagged with each
            // class's TAG constant.
            GameObject ball = Ball<Ball>("Ball", global::Ball.TAG);
            GameObject explosiveBall = Ball<ExplosiveBall>("ExplosiveBall", global::ExplosiveBall.TAG);
            explosiveBall.AddComponent<Animator>();
            explosiveBall.AddComponent<UIAnimator>();

            // The laser beam stands in as the LaserCannon's projectile: a Rigidbody2D with a 0.3
            // by 2 trigger child, Beam, that carries LaserBeamCollision.
            GameObject laser = new GameObject("LaserBeam");
            laser.AddComponent<Rigidbody2D>();
            laser.AddComponent<LaserBeam>();
            Trigger(laser.transform, "Beam", "Untagged", new Vector2(0.3f, 2f)).AddComponent<LaserBeamCollision>();

            // m_cannons keeps this order: Cannon, ShotgunCannon, ExtraAimCannon, ExplosiveCannon,
            // LaserCannon; only the shotgun gets a spread angle, 4.
            Scene.Set(cannons.AddComponent<CannonController>(), "m_cannons", new[]
            {
                Cannon(cannons.transform, "Cannon", ball, 0f),
                Cannon(cannons.transform, "ShotgunCannon", ball, 4f),
                Cannon(cannons.transform, "ExtraAimCannon", ball, 0f),
                Cannon(cannons.transform, "ExplosiveCannon", explosiveBall, 0f),
                Cannon(cannons.transform, "LaserCannon", laser, 0f),
            });

            // The baskets sit at y -8.5, below the pegs.
            GameObject baskets = Scene.Child(level.transform, "Baskets", new Vector3(0f, -8.5f));
            baskets.AddComponent<Animator>();
            baskets.AddComponent<UIAnimator>();
            BasketController controller = baskets.AddComponent<BasketController>();
            Scene.Set(controller, "m_basketContainer", Scene.Child(baskets.transform, "BasketContainer").transform);
            // All baskets but the XL use scale 1; the XL's x scale of 1.5 also widens its 2-wide
            // Winner trigger child to 3 world units.
            Scene.Set(controller, "m_prefabBasketNormal", Basket<NormalBasket>("Basket", 1f));
            Scene.Set(controller, "m_prefabBasketBonus", Basket<BonusBasket>("BonusBasket", 1f));
            GameObject bumper = Basket<BumperBasket>("BumperBasket", 1f);
            // The bumper basket adds a solid 2 by 0.2 Bumper 0.8 below its origin, with a Wall
            // component.
            Solid(bumper.transform, "Bumper", new Vector3(0f, -0.8f), new Vector2(2f, 0.2f)).AddComponent<Wall>();
            Scene.Set(controller, "m_prefabBumperBasket", bumper);
            Scene.Set(controller, "m_prefabXLBasket", Basket<XLBasket>("XLBasket", 1.5f));

            // Walls at x -6 and 6, 1 wide, put their inner faces at -5.5 and 5.5, an 11-unit
            // field, each 22 tall, from y -11 to 11.
            Solid(level.transform, "WallLeft", new Vector3(-6f, 0f), new Vector2(1f, 22f)).AddComponent<Wall>();
            Solid(level.transform, "WallRight", new Vector3(6f, 0f), new Vector2(1f, 22f)).AddComponent<Wall>();
            // Trigger leaves its child at the parent's origin, so the Finish floor is moved to y
            // -10.5 afterwards; it is 12 wide, reaching the wall centres.
            Trigger(level.transform, "Floor", "Finish", new Vector2(12f, 1f)).transform.localPosition = new Vector3(0f, -10.5f);

            // Gets the CannonController added in the Set call above.
            Scene.Set(component, "m_cannonController", cannons.GetComponent<CannonController>());
            Scene.Set(component, "m_basketController", controller);
            // The HUDMarker is a plain child at y 8.
            Scene.Set(component, "m_HUDMarker", Scene.Child(level.transform, "HUDMarker", new Vector3(0f, 8f)).transform);
            return level;
        }

        private static Cannon Cannon(Transform parent, string name, GameObject projectile, float spreadAngle)
        {
            GameObject go = Scene.Child(parent, name);
            Cannon cannon = go.AddComponent<Cannon>();
            Scene.Set(cannon, "m_prefabBall", projectile);
            // Each cannon gets a FirePoint child 0.5 below its origin.
            Scene.Set(cannon, "m_firePoint", Scene.Child(go.transform, "FirePoint", new Vector3(0f, -0.5f)).transform);
            Scene.Set(cannon, "m_spreadAngle", spreadAngle);
            return cannon;
        }

        private static GameObject Ball<T>(string name, string tag) where T : Ball
        {
            GameObject ball = new GameObject(name) { tag = tag };
            ball.AddComponent<Rigidbody2D>();
            // The collider radius is 0.25.
            ball.AddComponent<CircleCollider2D>().radius = 0.25f;
            Scene.Set(ball.AddComponent<T>(), "m_VFX_Winner", s_vfx);
            return ball;
        }

        /// <summary>
        /// A peg: its value text, the animations its states play, burst effects and hit sounds.
        /// </summary>
        private static GameObject Peg<T>(string name, bool round) where T : Peg
        {
            // Every peg starts with the PEG tag; Register clears it on the forcefield.
            GameObject peg = new GameObject(name) { tag = "PEG" };
            if (round) peg.AddComponent<CircleCollider2D>();
            else peg.AddComponent<BoxCollider2D>();
            peg.AddComponent<Animator>();
            peg.AddComponent<UIAnimator>();
            T component = peg.AddComponent<T>();
            // The value text lives on a child named "Text", which Register finds by that name for
            // the spinning peg.
            Scene.Set(component, "m_text", Scene.Child(peg.transform, "Text").AddComponent<TMPro.TextMeshPro>());
            foreach (string vfx in new[] { "m_VFX", "m_VFXRed", "m_VFXGreen", "m_VFXYellow", "m_VFXBlue" })
                Scene.Set(component, vfx, s_vfx);
            // Every peg moves at speed 4, and all share the hit sounds loaded from
            // Audio/PegHitSounds.
            Scene.Set(component, "m_moveSpeed", 4f);
            Scene.Set(component, "m_hitSounds", Resources.Load<AudioClipGroup>("Audio/PegHitSounds"));
            return peg;
        }

        /// <summary>
        /// A basket swinging under the pegs, with the WINNER trigger that catches balls.
        /// </summary>
        private static GameObject Basket<T>(string name, float width) where T : Basket
        {
            GameObject basket = new GameObject(name);
            // Only x is scaled by width, so the basket and its Winner trigger widen but keep their
            // height.
            basket.transform.localScale = new Vector3(width, 1f, 1f);
            T component = basket.AddComponent<T>();
            // Every basket gets m_maxMove 3 and m_speedMod 1.
            Scene.Set(component, "m_maxMove", 3f);
            Scene.Set(component, "m_speedMod", 1f);
            // The 2 by 0.5 trigger is tagged "WINNER".
            Trigger(basket.transform, "Winner", "WINNER", new Vector2(2f, 0.5f));
            return basket;
        }

        private static GameObject BuildPauseMenu()
        {
            // The Sound button toggles between the AudioOn and AudioOff children; the confirm menu
            // is its own prefab built in the nested call and stored on the pause menu.
            return Scene.Prefab<PauseMenu>("PauseMenu", menu =>
            {
                Scene.Button(menu, "OnPauseClosedPressed", "Resume");
                Scene.Button(menu, "OnRetryPressed", "Retry");
                Scene.Button(menu, "OnQuitPressed", "Quit");
                Scene.Button(menu, "OnSoundPress", "Sound");
                Scene.Set(menu, "m_audioOnObject", Scene.Child(menu.transform, "AudioOn"));
                Scene.Set(menu, "m_audioOffObject", Scene.Child(menu.transform, "AudioOff"));
                Scene.Set(menu, "m_prefabAreYouSure", Scene.Prefab<AreYouSureMenu>("AreYouSureMenu", sure =>
                {
                    Scene.Button(sure, "OnConfirmPressed", "Confirm");
                    Scene.Button(sure, "OnCancelPressed", "Cancel");
                }).gameObject);
            }).gameObject;
        }

        private static GameObject BuildLevelFinished()
        {
            return Scene.Prefab<LevelFinished>("LevelFinished", screen =>
            {
                Scene.Button(screen, "OnRetryLevelPressed", "ResultsRetry");
                Scene.Button(screen, "OnQuitPressed", "ResultsHome");
                Scene.Button(screen, "OnCustomisePressed", "ResultsCustomise");
                GameObject newHighScore = Scene.Child(screen.transform, "NewHighScore");
                // Starts hidden in the prefab.
                newHighScore.SetActive(false);
                Scene.Set(screen, "m_newHighScoreObject", newHighScore);
                Scene.Set(screen, "m_crossPromoAmbientContainer", Scene.Child(screen.transform, "CrossPromo"));
                // Loaded by the path BootScene.RegisterPrefabs registered, so that must have run
                // first.
                Scene.Set(screen, "m_crossPromoAmbientModel", Resources.Load<GameObject>("Prefabs/CrossPromotion/CrossPromotionAmbient"));
            }).gameObject;
        }

        private static GameObject Solid(Transform parent, string name, Vector3 position, Vector2 size)
        {
            GameObject go = Scene.Child(parent, name, position);
            // A solid, non-trigger box of the given size at the given local position.
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        private static GameObject Trigger(Transform parent, string name, string tag, Vector2 size)
        {
            // The child keeps the parent's origin; callers that need another place move it after.
            GameObject go = Scene.Child(parent, name);
            go.tag = tag;
            BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
            collider.size = size;
            collider.isTrigger = true;
            return go;
        }
    }
}
