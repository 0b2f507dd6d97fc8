// The host's part of the prefab files for power-ups and the one-time explanation popups: the
// in-game power-up offer with its video confirmation, the spinner and randomiser selection popups
// (one item per power-up type), and the FTUE manager with its popups. No art: sprites are blank
// children, buttons call their component's methods as the editor's persistent calls would.
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class PowerUpPrefabs
    {
        /// <summary>
        /// Sets the game screen's power-up offer prefab, and the challenge won menu's button fields to
        /// its buttons (call after the screens and menus are registered).
        /// </summary>
        public static void Register()
        {
            GameObject offer = BuildPowerUpAvailable();
            Scene.Set(Resources.Load<GameObject>("Prefabs/Screens/GameScreen").GetComponent<GameplayScreen>(), "m_prefabPowerUpAvailable", offer);

            ChallengeWonMenu won = Resources.Load<GameObject>("Prefabs/Menus/ChallengeWonMenu").GetComponent<ChallengeWonMenu>();
            Scene.Set(won, "m_nextLevelButton", won.transform.Find("OnNextLevelPressed").GetComponent<Button>());
            Scene.Set(won, "m_customiseButton", won.transform.Find("OnCustomisePressed").GetComponent<Button>());
            Scene.Set(won, "m_homeButton", won.transform.Find("OnChallengeMenuButtonPressed").GetComponent<Button>());
        }

        /// <summary>The boot scene's FTUE manager with its popup prefabs (not live: the scene load makes it live).</summary>
        public static GameObject FTUEManager()
        {
            int pegTypes = (int)PegSpawner.TypeOfPegs.NUM_TYPES, powerUpTypes = Enum.GetValues(typeof(GameManager.PowerUpType)).Length;
            FTUEManager manager = Scene.Prefab<FTUEManager>("FTUEManager");
            Scene.Set(manager, "m_pegFTUEGO", Popup<PegFTUE>("PegFTUE", p => Scene.Set(p, "m_pegSprites", Sprites(p.transform, pegTypes))));
            Scene.Set(manager, "m_bucketFTUEGO", Popup<BasketFTUE>("BasketFTUE"));
            Scene.Set(manager, "m_challengeFTUEGO", Popup<ChallengeFTUE>("ChallengeFTUE"));
            Scene.Set(manager, "m_powerUpFTUEGO", Popup<PowerUpFTUE>("PowerUpFTUE"));
            Scene.Set(manager, "m_powerUpHandFTUEGO", Popup<FTUEPowerUpHand>("FTUEPowerUpHand", h => Scene.Set(h, "m_killInXSeconds", 3f)));
            Scene.Set(manager, "m_powerUpTypeFTUEGO", Popup<PowerUpDescriptionFTUE>("PowerUpDescriptionFTUE", p => Scene.Set(p, "m_powerUpSprites", Sprites(p.transform, powerUpTypes))));
            return manager.gameObject;
        }

        private static GameObject BuildPowerUpAvailable()
        {
            GameObject confirm = Popup<WatchVideoForPowerUp>("WatchVideoForPowerUp");
            GameObject spinner = Popup<PowerUpSelectionSpinner>("PowerUpSelectionSpinner", s =>
            {
                Transform wheel = Child(s.transform, "Wheel").transform;
                Scene.Set(s, "m_wheel", wheel);
                Scene.Set(s, "m_segments", Items(wheel, false));
                Scene.Set(s, "m_spinAgainButton", SelectionButtons(s));
            }, false);
            GameObject randomiser = Popup<PowerUpSelectionRandomiser>("PowerUpSelectionRandomiser", r =>
            {
                Scene.Set(r, "m_buttons", Items(r.transform, true).ConvertAll(item => item.gameObject));
                Scene.Set(r, "m_spinAgainButton", SelectionButtons(r));
            }, false);
            return Popup<PowerUpAvailable>("PowerUpAvailable", offer =>
            {
                offer.gameObject.AddComponent<Animator>();
                Scene.Set(offer, "m_powerUpButton", Button(offer.transform, "OnUsePowerUpPressed", offer));
                Scene.Set(offer, "m_prefabVideoConfirm", confirm);
                Scene.Set(offer, "m_prefabPowerUpSelectionSpinner", spinner);
                Scene.Set(offer, "m_prefabPowerUpSelectionRandomiser", randomiser);
            }, false);
        }

        /// <summary>One item per power-up type, in the enum's order (the order of the settings' probabilities).</summary>
        private static List<PowerUpMenuItem> Items(Transform parent, bool animated)
        {
            var items = new List<PowerUpMenuItem>();
            foreach (GameManager.PowerUpType type in Enum.GetValues(typeof(GameManager.PowerUpType)))
            {
                GameObject item = Child(parent, type.ToString());
                if (animated)
                {
                    item.AddComponent<Animator>();
                    item.AddComponent<UIAnimator>();
                    item.AddComponent<CanvasGroup>();
                }
                PowerUpMenuItem menuItem = item.AddComponent<PowerUpMenuItem>();
                Scene.Set(menuItem, "m_type", type);
                items.Add(menuItem);
            }
            return items;
        }

        /// <summary>The use and spin-again buttons, shown together when a power-up has been drawn; returns the spin-again one.</summary>
        private static GameObject SelectionButtons(PowerUpSelection selection)
        {
            GameObject buttons = Child(selection.transform, "ConfirmOrSpinAgain");
            buttons.SetActive(false);
            Scene.Set(selection, "m_confirmOrSpinAgainButtons", buttons);
            Button(buttons.transform, "OnUsePowerupPressed", selection);
            return Button(buttons.transform, "OnSpinAgainPressed", selection).gameObject;
        }

        private static GameObject[] Sprites(Transform parent, int count)
        {
            var sprites = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Child(parent, "Sprite" + i);
                sprites[i].SetActive(false);
            }
            return sprites;
        }

        /// <summary>
        /// A prefab reached by a prefab field (not by a path), completed with buttons for its handlers
        /// unless its set-up placed them itself (nested under the objects that show and hide them).
        /// </summary>
        private static GameObject Popup<T>(string name, Action<T> setUp = null, bool complete = true) where T : Component
        {
            T component = Scene.Prefab<T>(name);
            Engine.BuildingPrefab = true;
            try
            {
                setUp?.Invoke(component);
            }
            finally
            {
                Engine.BuildingPrefab = false;
            }
            return complete ? Scene.Complete(component.gameObject) : component.gameObject;
        }

        private static Button Button(Transform parent, string method, Component target)
        {
            Button button = Child(parent, method).AddComponent<Button>();
            button.onClick.AddPersistentCall(target, method);
            return button;
        }

        private static GameObject Child(Transform parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
