/*
 * Fills in a tutorial card that explains one power-up type, then closes it and records that the
 * type was viewed. Init looks up localised title and description keys for the type and activates
 * one entry of m_powerUpSprites at a fixed index. The indices run 0 to 6 in case order, so the
 * array needs at least seven entries. OnContinuePressed asks FTUEManager to remove the card and
 * then stores the type through SaveHelpers.
 */
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpDescriptionFTUE : MonoBehaviour {
	[SerializeField] private Text m_title;
	[SerializeField] private Text m_desc;
	[SerializeField] private GameObject[] m_powerUpSprites;

	/// <summary>
	/// Kept from Init so OnContinuePressed records the same type that was shown.
	/// </summary>
	private GameManager.PowerUpType m_powerUp;

	public void Init( GameManager.PowerUpType powerUp ) {
        m_powerUp = powerUp;
        switch ( m_powerUp ) {
            // The default label shares the BASKET_BUMPER case, so any type without its own case
            // shows the bumper text and sprite 0.
            default:
            case GameManager.PowerUpType.BASKET_BUMPER:
                m_title.text = TextManager.Get( "FTUEPowerUp.BumperTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.BumperDesc" );
                // Init only activates a sprite and never deactivates the others.
                m_powerUpSprites[ 0 ].SetActive( true );
                break;

            case GameManager.PowerUpType.BASKET_XL:
                m_title.text = TextManager.Get( "FTUEPowerUp.XLTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.XLDesc" );
                m_powerUpSprites[ 1 ].SetActive( true );
                break;

            case GameManager.PowerUpType.CANNON_EXPLOSIVE:
                m_title.text = TextManager.Get( "FTUEPowerUp.ExplosiveTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.ExplosiveDesc" );
                m_powerUpSprites[ 2 ].SetActive( true );
                break;

            case GameManager.PowerUpType.CANNON_EXTRA_AIM:
                m_title.text = TextManager.Get( "FTUEPowerUp.ExtraAimTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.ExtraAimDesc" );
                m_powerUpSprites[ 3 ].SetActive( true );
                break;

            case GameManager.PowerUpType.CANNON_LASER:
                m_title.text = TextManager.Get( "FTUEPowerUp.LaserTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.LaserDesc" );
                m_powerUpSprites[ 4 ].SetActive( true );
                break;

            case GameManager.PowerUpType.CANNON_SHOTGUN:
                m_title.text = TextManager.Get( "FTUEPowerUp.ShotgunTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.ShotgunDesc" );
                m_powerUpSprites[ 5 ].SetActive( true );
                break;

            case GameManager.PowerUpType.NO_BUDGE:
                m_title.text = TextManager.Get( "FTUEPowerUp.NoBudgeTitle" );
                m_desc.text = TextManager.Get( "FTUEPowerUp.NoBudgeDec" );
                m_powerUpSprites[ 6 ].SetActive( true );
                break;
        }
	}

	/// <summary>
	/// The type is recorded as viewed when the player dismisses the card.
	/// </summary>
	public void OnContinuePressed() {
		MonoSingleton<FTUEManager>.Instance.RemovePowerUpDescFTUE();
        MonoSingleton<SaveHelpers>.Instance.SetViewedPowerUpFTUE( m_powerUp );
	}
}
