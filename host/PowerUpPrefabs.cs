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

        /// <summary>
        /// The boot scene's FTUE manager with its popup prefabs (not live: the scene load makes it live).
        /// </summary>
        public static GameObject FTUEManager()
        {
            int pegTypes = (int)PegSpawner.TypeOfPegs.NUM_TYPES, powerUpTypes = Enum.GetValues(typeof(GameManager.PowerUpType)).Length;
            FTUEManager manager = Scene.Prefab<FTUEManager>("FTUEManager");
            Scene.Set(manager, "m_pegFTUEGO", Scene.Complete(Scene.Prefab<PegFTUE>("PegFTUE", p => Scene.Set(p, "m_pegSprites", Sprites(p.transform, pegTypes))).gameObject));
            Scene.Set(manager, "m_bucketFTUEGO", Scene.Complete(Scene.Prefab<BasketFTUE>("BasketFTUE").gameObject));
            Scene.Set(manager, "m_challengeFTUEGO", Scene.Complete(Scene.Prefab<ChallengeFTUE>("ChallengeFTUE").gameObject));
            Scene.Set(manager, "m_powerUpFTUEGO", Scene.Complete(Scene.Prefab<PowerUpFTUE>("PowerUpFTUE").gameObject));
            Scene.Set(manager, "m_powerUpHandFTUEGO", Scene.Complete(Scene.Prefab<FTUEPowerUpHand>("FTUEPowerUpHand", h => Scene.Set(h, "m_killInXSeconds", 3f)).gameObject));
            Scene.Set(manager, "m_powerUpTypeFTUEGO", Scene.Complete(Scene.Prefab<PowerUpDescriptionFTUE>("PowerUpDescriptionFTUE", p => Scene.Set(p, "m_powerUpSprites", Sprites(p.transform, powerUpTypes))).gameObject));
            return manager.gameObject;
        }

        private static GameObject BuildPowerUpAvailable()
        {
            GameObject confirm = Scene.Complete(Scene.Prefab<WatchVideoForPowerUp>("WatchVideoForPowerUp").gameObject);
            GameObject spinner = Scene.Prefab<PowerUpSelectionSpinner>("PowerUpSelectionSpinner", s =>
            {
                Transform wheel = Scene.Child(s.transform, "Wheel").transform;
                Scene.Set(s, "m_wheel", wheel);
                Scene.Set(s, "m_segments", Items(wheel, false));
                Scene.Set(s, "m_spinAgainButton", SelectionButtons(s));
            }).gameObject;
            GameObject randomiser = Scene.Prefab<PowerUpSelectionRandomiser>("PowerUpSelectionRandomiser", r =>
            {
                Scene.Set(r, "m_buttons", Items(r.transform, true).ConvertAll(item => item.gameObject));
                Scene.Set(r, "m_spinAgainButton", SelectionButtons(r));
            }).gameObject;
            return Scene.Prefab<PowerUpAvailable>("PowerUpAvailable", offer =>
            {
                offer.gameObject.AddComponent<Animator>();
                Scene.Set(offer, "m_powerUpButton", Scene.Button(offer, "OnUsePowerUpPressed"));
                Scene.Set(offer, "m_prefabVideoConfirm", confirm);
                Scene.Set(offer, "m_prefabPowerUpSelectionSpinner", spinner);
                Scene.Set(offer, "m_prefabPowerUpSelectionRandomiser", randomiser);
            }).gameObject;
        }

        /// <summary>
        /// One item per power-up type, in the enum's order (the order of the settings' probabilities).
        /// </summary>
        private static List<PowerUpMenuItem> Items(Transform parent, bool animated)
        {
            var items = new List<PowerUpMenuItem>();
            foreach (GameManager.PowerUpType type in Enum.GetValues(typeof(GameManager.PowerUpType)))
            {
                GameObject item = Scene.Child(parent, type.ToString());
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

        /// <summary>
        /// The use and spin-again buttons, shown together when a power-up has been drawn; returns the spin-again one.
        /// </summary>
        private static GameObject SelectionButtons(PowerUpSelection selection)
        {
            GameObject buttons = Scene.Child(selection.transform, "ConfirmOrSpinAgain");
            buttons.SetActive(false);
            Scene.Set(selection, "m_confirmOrSpinAgainButtons", buttons);
            Scene.Button(selection, "OnUsePowerupPressed", parent: buttons.transform);
            return Scene.Button(selection, "OnSpinAgainPressed", parent: buttons.transform).gameObject;
        }

        private static GameObject[] Sprites(Transform parent, int count)
        {
            var sprites = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Scene.Child(parent, "Sprite" + i);
                sprites[i].SetActive(false);
            }
            return sprites;
        }
    }
}
