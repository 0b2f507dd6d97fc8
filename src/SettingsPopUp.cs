using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The settings panel of the home menu; its buttons call HomeMenu and AudioToggle. Init shows the version.</summary>
public class SettingsPopUp : MonoBehaviour
{
	[SerializeField] private Text m_versionText;

	public void Init()
	{
		m_versionText.text = ApplicationVersion.GetApplicationVersion();
	}
}
