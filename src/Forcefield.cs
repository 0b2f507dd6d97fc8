using UnityEngine;

/// <summary>
/// An unbreakable cell from challenge levels. It climbs with the pegs, and a peg that shares its
/// cell is held inside: PegSpawner turns that peg's collider off, so balls bounce off the field.
/// </summary>
public class Forcefield : Peg
{
	private Peg m_pegInside;

	public void Initialise(Peg.SaveState saveState)
	{
		m_saveState = saveState;
	}

	public Peg.SaveState GetPegSaveState()
	{
		return m_saveState;
	}

	public int GetGridPosX()
	{
		return GetPosX();
	}

	public int GetGridPosY()
	{
		return GetPosY();
	}

	/// <summary>
	/// False once the held peg has been destroyed, since a destroyed peg compares equal to null.
	/// </summary>
	public bool PegInside()
	{
		return m_pegInside != null;
	}

	public Peg GetPegInside()
	{
		return m_pegInside;
	}

	public void SetPegInside(Peg peg)
	{
		m_pegInside = peg;
	}

	/// <summary>
	/// Moves up one row with the pegs at the end of a round.
	/// </summary>
	public void Shift()
	{
		MoveUp(false);
	}

	/// <summary>
	/// A hit only plays the bounce sound; the field never loses value.
	/// </summary>
	protected override void OnCollisionEnter2D(Collision2D coll)
	{
		if (Physics2D.autoSimulation && coll.gameObject.tag == Ball.TAG)
		{
			PlayPegSound();
		}
	}
}
