/*
 * Fills the peg tutorial popup for one peg type with a localized title and description and one
 * highlighted sprite, then sends a peg_ftue_popup analytic. On continue it removes the popup and
 * saves that this peg type was viewed.
 */
using Core.Analytics;
using Core.Utils;
using Core.Localisation;
using UnityEngine;
using UnityEngine.UI;

public class PegFTUE : MonoBehaviour
{
	[SerializeField]
	private Text m_title = null;
	[SerializeField]
	private Text m_desc = null;

	[SerializeField]
	private GameObject[] m_pegSprites = null;

	private PegSpawner.TypeOfPegs m_peg;
	
	public void Init(PegSpawner.TypeOfPegs peg)
	{
		m_peg = peg;
		// Each known type uses its own text keys and a sprite slot from 0 to 4, so m_pegSprites
		// needs at least five entries. Any other type falls back to the spin text with slot 0.
		switch (m_peg)
		{
			case PegSpawner.TypeOfPegs.SLOW:
				m_title.text = TextManager.Get("FTUEPeg.SlowTitle");
				m_desc.text = TextManager.Get("FTUEPeg.SlowDesc");
				m_pegSprites[0].SetActive(true);
				break;

			case PegSpawner.TypeOfPegs.DEATH:
				m_title.text = TextManager.Get("FTUEPeg.DeathTitle");
				m_desc.text = TextManager.Get("FTUEPeg.DeathDesc");
				m_pegSprites[1].SetActive(true);
				break;

			case PegSpawner.TypeOfPegs.SHRINK:
				m_title.text = TextManager.Get("FTUEPeg.ShrinkTitle");
				m_desc.text = TextManager.Get("FTUEPeg.ShrinkDesc");
				m_pegSprites[2].SetActive(true);
				break;

			case PegSpawner.TypeOfPegs.FORCE_FIELD:
				m_title.text = TextManager.Get("FTUEPeg.ForcefieldTitle");
				m_desc.text = TextManager.Get("FTUEPeg.ForcefieldDesc");
				m_pegSprites[3].SetActive(true);
				break;

			case PegSpawner.TypeOfPegs.SPINNING:
				m_title.text = TextManager.Get("FTUEPeg.SpinTitle");
				m_desc.text = TextManager.Get("FTUEPeg.SpinDesc");
				m_pegSprites[4].SetActive(true);
				break;

			default:
				m_title.text = TextManager.Get("FTUEPeg.SpinTitle");
				m_desc.text = TextManager.Get("FTUEPeg.SpinDesc");
				m_pegSprites[0].SetActive(true);
				break;
		}
		
		// The event name is the lower-cased enum name, so FORCE_FIELD is sent as force_field.
		string pegString = m_peg.ToString();
		pegString = pegString.ToLower();
		Dispatcher.SendEvent("peg_ftue_popup", "name", pegString);
	}
	
	public void OnContinuePressed()
	{
		MonoSingleton<FTUEManager>.Instance.RemovePegFTUE();
		// The peg type kept from Init decides which tutorial is saved as seen.
		MonoSingleton<SaveHelpers>.Instance.SetViewedPegFTUE(m_peg);
	}
}
