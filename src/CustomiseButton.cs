/*
 * Shows a first-time overlay once the player's level reaches a configured threshold, and opens the
 * customise screen when pressed. The overlay holds a copy of this button that is handed the
 * overlay, so pressing either button destroys it before the screen is pushed.
 */
using Core.Utils;
using Core.XP;
using Evrario;
using EvrarioObjects;
using UI;
using UnityEngine;

public class CustomiseButton : MonoBehaviour {
	[SerializeField] GameObject m_ftue;
	[SerializeField] string m_customiseScreenName;

	GameObject m_ftueObject;

	void Start() {
		bool hasSeenFtue = SaveDataManager.GetBool("has_seen_ftue", false);

		if(!hasSeenFtue) {
			GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
			GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

			if(MonoSingleton<XPManager>.Instance.GetLevel() >= xpSystemSettings.forceFTUEAfterXLevels && !hasSeenFtue) {
				ShowFTUE();
				// The flag is saved before the copy inside the overlay runs its own Start, so the
				// copy does not open a second overlay.
				SaveDataManager.SetBool("has_seen_ftue", true);
			}
		}
	}

	public void OnCustomisePressed() {
		if(m_ftueObject != null)
			Destroy(m_ftueObject);

		MonoSingleton<ScreenManager>.Instance.PushScreen(m_customiseScreenName, false);
	}

	void ShowFTUE() {
		Canvas canvas = MonoSingleton<ScreenManager>.Instance.GetCanvas();
		Transform parent = canvas.transform;

		m_ftueObject = Instantiate(m_ftue, parent);
		CustomiseFTUE ftue = m_ftueObject.GetComponent<CustomiseFTUE>();
		ftue.Init(gameObject, m_ftueObject);
	}

	public void SetFTUEObject(GameObject ftue) {
		m_ftueObject = ftue;
	}
}
