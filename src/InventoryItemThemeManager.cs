/*
 * Keeps a singleton registry of item display assets keyed by client ID and records which item is
 * equipped in each category, saving those choices as JSON under one save key. Init builds the
 * lookup, loads the saved choices and then clears them if the game settings have the XP system
 * off. The same check runs again whenever game settings update. Equipping replaces or adds a
 * category entry and saves at once. The equipped-item query falls back to the category's default
 * asset when no saved entry resolves.
 */
using Core.Debugging;
using Core.Utils;
using EvrarioObjects;
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
{
	[Serializable]
	public class ThemeSaveData
	{
		/// <summary>
		/// Null means there are no saved choices: every reader checks for it, and EquipItem creates
		/// the list on first use. If a category appears twice, EquipItem updates both entries and
		/// GetCurrentlyEquippeditemFromCatagory uses the last one.
		/// </summary>
		public List<ThemeObject> m_currentTheme;
	}

	[Serializable]
	public class ThemeObject
	{
		public string catagory;
		public string itemID;
	}

	[SerializeField]
	private List<InventoryItemAccessor> m_itemsList;

	private Dictionary<string, InventoryItemAccessor> m_itemsDict;

	private ThemeSaveData m_saveData;

	protected override void Start()
	{
		base.Start();
		// Paired with the unsubscribe in OnDestroy, so a destroyed manager no longer receives
		// settings updates.
		Evrario.Utils.EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Evrario.Utils.EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
	}

	/// <summary>
	/// m_saveData must exist before Load, because FromJsonOverwrite fills the existing instance.
	/// The settings check runs last so that it can clear what was just loaded.
	/// </summary>
	protected override void Init()
	{
		CreateDictionary();
		m_saveData = new ThemeSaveData();
		Load();
		HandleRecievedGameSettings();
	}

	private void HandleRecievedGameSettings()
	{
		GameSettings gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
		GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;
		if (!xpSystemSettings.xpSystemOn)
		{
			// Nulls and saves the theme, so no equipped choices survive while the XP system is
			// off.
			MonoSingleton<InventoryItemThemeManager>.Instance.DeleteSaveData();
		}
	}

	private void CreateDictionary()
	{
		m_itemsDict = new Dictionary<string, InventoryItemAccessor>(m_itemsList.Count);
		for (int i = 0; i < m_itemsList.Count; i++)
		{
			m_itemsDict.Add(m_itemsList[i].clientID, m_itemsList[i]);
		}
	}

	/// <summary>
	/// Returns null, rather than throwing, for a client ID that has no asset.
	/// </summary>
	public InventoryItemAccessor GetItemInformation(InventoryItem item)
	{
		if (m_itemsDict.ContainsKey(item.clientID))
		{
			return m_itemsDict[item.clientID];
		}
		return null;
	}

	public InventoryItemAccessor GetItemInformation(string clientID)
	{
		if (m_itemsDict.ContainsKey(clientID))
		{
			return m_itemsDict[clientID];
		}
		return null;
	}

	/// <summary>
	/// Scans in inspector order and returns an empty list when nothing matches.
	/// </summary>
	public List<InventoryItemAccessor> GetAllAccessorsOfCategory(string category)
	{
		List<InventoryItemAccessor> list = new List<InventoryItemAccessor>();
		for (int i = 0; i < m_itemsList.Count; i++)
		{
			if (m_itemsList[i].category == category)
			{
				list.Add(m_itemsList[i]);
			}
		}
		return list;
	}

	public List<InventoryItemAccessor> GetAllAccessors()
	{
		// Returns the list itself, so any change a caller makes alters the manager's own list.
		return m_itemsList;
	}

	/// <summary>
	/// The first default in list order wins; the result is null when the category has none.
	/// </summary>
	public InventoryItemAccessor GetDefaultAccessorsOfCategory(string category)
	{
		for (int i = 0; i < m_itemsList.Count; i++)
		{
			if (m_itemsList[i].category == category && m_itemsList[i].isDefault)
			{
				return m_itemsList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Matches on the item's client ID alone, whatever the entry's category.
	/// </summary>
	public bool IsItemEquipped(InventoryItem item)
	{
		if (m_saveData.m_currentTheme != null)
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme[i].itemID == item.clientID)
				{
					return true;
				}
			}
		}
		Debugger.Log("There is no saved Data.");
		return false;
	}

	public bool IsDataForCategory(InventoryItem item)
	{
		// Converts the item's categoryID into the category code that theme entries store, the same
		// conversion EquipItem uses.
		string categoryCode = Evrario.Market.InventoryItemManager.Instance.GetCategoryCode(item.categoryID);
		if (m_saveData.m_currentTheme != null)
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme[i].catagory == categoryCode)
				{
					return true;
				}
			}
		}
		Debugger.Log("No Theme Data.");
		return false;
	}

	/// <summary>
	/// For example, if category A's entry holds item X, this returns X's asset. If X has no asset,
	/// or A has no entry, it returns A's default, or null when there is none.
	/// </summary>
	public InventoryItemAccessor GetCurrentlyEquippeditemFromCatagory(string categoryCode)
	{
		InventoryItemAccessor inventoryItemAccessor = null;
		if (m_saveData.m_currentTheme != null)
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme[i].catagory == categoryCode)
				{
					string itemID = m_saveData.m_currentTheme[i].itemID;
					inventoryItemAccessor = GetItemInformation(itemID);
				}
			}
		}
		if (inventoryItemAccessor != null)
		{
			Debugger.Log("Currently Equipped Item: " + inventoryItemAccessor);
		}
		else
		{
			inventoryItemAccessor = GetDefaultAccessorsOfCategory(categoryCode);
		}
		return inventoryItemAccessor;
	}

	public bool DoesCatagoryExist(string catagory)
	{
		if (m_saveData.m_currentTheme != null)
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme[i].catagory == catagory)
				{
					return true;
				}
			}
		}
		Debugger.Log("Catagory: " + catagory + " does not exist");
		return false;
	}

	public void EquipItem(InventoryItem item)
	{
		string clientID = item.clientID;
		string categoryCode = Evrario.Market.InventoryItemManager.Instance.GetCategoryCode(item.categoryID);
		if (m_saveData.m_currentTheme != null)
		{
			bool categoryFound = false;
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme[i].catagory == categoryCode)
				{
					categoryFound = true;
					m_saveData.m_currentTheme[i].itemID = clientID;
				}
			}
			// A category with no entry yet gets one appended, so there is one entry per category
			// unless duplicates were already saved.
			if (!categoryFound)
			{
				m_saveData.m_currentTheme.Add(CreateNewTheme(categoryCode, clientID));
			}
		}
		else
		{
			m_saveData.m_currentTheme = new List<ThemeObject>();
			m_saveData.m_currentTheme.Add(CreateNewTheme(categoryCode, clientID));
		}
		Debugger.Log("Equipping: " + item.categoryID + "  :  " + item.clientID);
		Save();
	}

	private ThemeObject CreateNewTheme(string catagoryName, string itemName)
	{
		return new ThemeObject
		{
			catagory = catagoryName,
			itemID = itemName
		};
	}

	public void DeleteSaveData()
	{
		// Nulling the list, rather than emptying it, makes the queries report no data until the
		// next EquipItem.
		m_saveData.m_currentTheme = null;
		Save();
	}

	private void Save()
	{
		string value = JsonUtility.ToJson(m_saveData);
		SaveDataManager.SetString("theme_save_data", value);
		Debugger.Log("Saved theme data: " + value);
	}

	private void Load()
	{
		// A missing or empty string leaves the theme null; otherwise the JSON overwrites the
		// fields of the existing m_saveData.
		string json = SaveDataManager.GetString("theme_save_data", string.Empty);
		if (!string.IsNullOrEmpty(json))
		{
			JsonUtility.FromJsonOverwrite(json, m_saveData);
			Debugger.Log("Loaded data: " + json);
		}
		else
		{
			m_saveData.m_currentTheme = null;
			Debugger.Log("No Theme Save Data.");
		}
	}
}
