/*
 * Polls the primary mouse button press and release each frame while m_winner is false, doing
 * nothing in either branch.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
    private bool            m_winner;

    public void Update()
    {
        if (m_winner == false)
        {
            //get inputs
            if (Input.GetMouseButtonDown(0))
            {
            }
            else if (Input.GetMouseButtonUp(0))
            {
            }
        }
    }
}
