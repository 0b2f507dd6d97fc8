using System;
using Core.Utils;
using EvrarioObjects;

namespace Core.XP
{
    /// <summary>
    /// The player's experience and level, kept in BucketXP. Each level takes XP_PER_LEVEL more XP
    /// than the one before it: level 1 to 2 takes 100, 2 to 3 takes 200.
    /// </summary>
    public class XPManager : MonoSingleton<XPManager>
    {
        public const int XP_PER_LEVEL = 100;

        /// <summary>
        /// Raised with the new level and the progress through it (0 to 1) when XP is given.
        /// </summary>
        public static event Action<int, float> XPChanged;

        protected override void Init()
        {
        }

        public int GetLevel()
        {
            return SaveDataManager.GetInt(BucketXP.LEVEL, 1);
        }

        public int GetXP()
        {
            return SaveDataManager.GetInt(BucketXP.EXPERIENCE, 0);
        }

        public static int GetXPForNextLevel(int level)
        {
            return XP_PER_LEVEL * level;
        }

        /// <summary>
        /// How far the player is through the current level, from 0 to 1.
        /// </summary>
        public float GetLevelProgress()
        {
            return (float)GetXP() / GetXPForNextLevel(GetLevel());
        }

        public void GiveXP(int xp)
        {
            int level = GetLevel();
            int experience = GetXP() + Math.Max(0, xp);
            while (experience >= GetXPForNextLevel(level))
            {
                experience -= GetXPForNextLevel(level);
                level++;
            }
            SaveDataManager.SetInt(BucketXP.LEVEL, level);
            SaveDataManager.SetInt(BucketXP.EXPERIENCE, experience);
            if (XPChanged != null)
            {
                XPChanged(level, GetLevelProgress());
            }
        }

        /// <summary>
        /// An item is unlocked once the player owns it; a category's default item always is.
        /// </summary>
        public bool HasUnlockedThisItem(InventoryItem item)
        {
            if (MonoSingleton<Evrario.Market.InventoryItemManager>.Instance.GetPlayerInventoryQuantityOfInventoryItem(item) > 0)
            {
                return true;
            }
            InventoryItemAccessor info = MonoSingleton<InventoryItemThemeManager>.Instance.GetItemInformation(item);
            return info != null && info.isDefault;
        }
    }
}
