using Core.Utils;
using UnityEngine;

/// <summary>
/// One place for the game's ScriptableObject settings. A setting the scene leaves empty is loaded
/// from Resources the first time the accessor is used.
/// </summary>
public class ScriptableAccessor : MonoSingleton<ScriptableAccessor>
{
	private const string PEG_SETTINGS_PATH = "Settings/PegSettings";

	public PegSettings m_pegSettings;

	protected override void Init()
	{
		if (m_pegSettings == null)
		{
			m_pegSettings = Resources.Load<PegSettings>(PEG_SETTINGS_PATH);
		}
	}
}
