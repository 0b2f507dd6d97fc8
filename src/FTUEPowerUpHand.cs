/*
 * Removes its own object m_killInXSeconds seconds after it starts.
 */
using UnityEngine;
using Core.Analytics;

public class FTUEPowerUpHand : MonoBehaviour
{
	[SerializeField]
	private float m_killInXSeconds = 0;

	private void Start()
	{
		Destroy(gameObject, m_killInXSeconds);
	}
}
