/*
 * Backs a debug panel whose handlers reach straight into the save, level, XP, inventory and
 * analytics singletons. They change progress, grant XP or items, fire power-ups and jump to
 * levels. Start destroys the panel's object, which Unity does at the end of the frame, so the text
 * fields are still filled during that frame.
 */
using Core.Ads;
using Core.Audio;
using Core.Utils;
using Core.XP;
using Evrario;
using Evrario.Market;
using EvrarioObjects;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DebugGUI : MonoBehaviour
{
	[SerializeField] private InputField m_jsonSettingsInput = null;
	[SerializeField] private InputField m_cannonAimHistory = null;
	[SerializeField] private Dropdown m_dropdown = null;
	[SerializeField] private Text m_applicationVersionText = null;
	[SerializeField] private Text m_framerateText = null;
	[SerializeField] private InputField m_levelField = null;

	private int m_selectedPowerup = 0;

	private void Start()
	{
		Destroy(this.gameObject);
		m_framerateText.text = "Target Framerate = " + Application.targetFrameRate;
		m_applicationVersionText.text = "Version = 1.3.1.1377";
	}

	public void ClearLevelSave()
	{
		MonoSingleton<SaveHelpers>.Instance.ClearChallengeData();
	}

	public void UnlockAllLevels()
	{
		int count = MonoSingleton<LevelManager>.Instance.GetLevels().Count;

		// Saving completion past the level count, for example 31 for 30 levels, marks every level
		// as done.
		MonoSingleton<SaveHelpers>.Instance.ChallengeCompleted(count + 1);

	}

	public void ShowSettings()
	{
		m_jsonSettingsInput.text = JsonUtility.ToJson(MonoSingleton<GameSettingsManager>.Instance.GetGameSettings(), true);
	}

	public void SetCannonAimHistory(string value)
	{
		Cannon c = FindObjectOfType(typeof(Cannon)) as Cannon;
		// int.Parse throws on text that is not a whole number, so the field must hold digits.
		c.SetAimHistorySize(int.Parse(value));
	}

	public void GivePowerUp()
	{
		// The dropdown index is cast straight to the enum, so the dropdown's options must follow
		// the PowerUpType order.
		GameManager.PowerUpType powerUpSelected = (GameManager.PowerUpType)m_selectedPowerup;

		GameEvents.SendPowerUpSelectedEvent(powerUpSelected);

	}

	public void OnPowerUpChanged()
	{
		m_selectedPowerup = m_dropdown.value;
	}

	public void UpdateSettings()
	{

	}

	public void GiveXP()
	{
		MonoSingleton<XPManager>.Instance.GiveXP(100);
	}

	public void ForceActivateAnalytics()
	{
		ArrayList eventArrayList = new ArrayList();

		// Sends an empty event list with the second constructor argument set to true, and both
		// callbacks ignore the result.
		EvrarioRequests.EvrarioAnalytics.AnalyticsOptions analyticsOptions = new EvrarioRequests.EvrarioAnalytics.AnalyticsOptions(eventArrayList, true);

		EvrarioRequests.EvrarioAnalytics.Send(analyticsOptions, ForceAnalyticsFailCallback, ForceAnalyticsSuccessCallback);
	}

	void ForceAnalyticsSuccessCallback(ResponseObjectHandler objHandler)
	{
	}

	void ForceAnalyticsFailCallback(Hashtable errorTable)
	{
	}

	public void UnlockAllItems()
	{
		List<InventoryItemAccessor> allAccessors = MonoSingleton<InventoryItemThemeManager>.Instance.GetAllAccessors();

		for (int i = 0; i < allAccessors.Count; ++i)
		{
			// Accessors with no matching inventory item are skipped, and each item that is found
			// gets a transaction of 1 by its code.
			InventoryItem item = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(allAccessors[i].clientID);

			if (item != null)
			{
				MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(item.code, 1);
			}
		}
	}

	public void GoToLevel()
	{
		// Should be 0 based, but is bad UX in the creator level naming 1 to n from the design point of view
		int level = int.Parse(m_levelField.text);

		// The typed number is saved as completed and is also used as the index to load, so
		// entering 3 saves 3 and loads index 3.
		MonoSingleton<SaveHelpers>.Instance.ChallengeCompleted(level);

		MonoSingleton<GameManager>.Instance.LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevelFromIndex(level));
	}
}
