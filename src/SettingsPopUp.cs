using Core.Utils;
using Evrario.Market;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings panel of the home menu; its buttons call HomeMenu and AudioToggle and restore purchases. Init shows the version.
/// </summary>
public class SettingsPopUp : MonoBehaviour
{
	[SerializeField] private Text m_versionText;

	public void Init()
	{
		m_versionText.text = ApplicationVersion.GetApplicationVersion();
	}

	public void OnRestorePurchasesPressed()
	{
		ProductManager.Instance.RestorePurchases(null);
	}
}
