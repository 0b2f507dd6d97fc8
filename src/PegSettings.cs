using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The peg grid: how many columns a row has, where each cell sits in the world and which prefabs
/// the standard round and square pegs use. Row 0 is the bottom row, where new rows spawn; pegs
/// climb one row spacing per round.
/// </summary>
[CreateAssetMenu(menuName = "Plinko/Peg Settings")]
public class PegSettings : ScriptableObject
{
	public int pegsInRow = 7;
	public float m_rowSpacing = 1f;

	[SerializeField] private float m_columnSpacing = 1f;
	/// <summary>
	/// World position of cell (0, 0).
	/// </summary>
	[SerializeField] private Vector3 m_gridOrigin = Vector3.zero;
	/// <summary>
	/// Resources paths of the prefabs a standard peg is picked from.
	/// </summary>
	[SerializeField] private List<string> m_roundPegs = new List<string>();
	[SerializeField] private List<string> m_squarePegs = new List<string>();

	public Vector3 GetPositionForGrid(int x, int y)
	{
		return m_gridOrigin + new Vector3(x * m_columnSpacing, y * m_rowSpacing, 0f);
	}

	public GameObject GetRandomStandardRoundPeg()
	{
		return Resources.Load<GameObject>(ListExtensions.GetRandom(m_roundPegs));
	}

	public GameObject GetRandomStandardSquarePeg()
	{
		return Resources.Load<GameObject>(ListExtensions.GetRandom(m_squarePegs));
	}
}
