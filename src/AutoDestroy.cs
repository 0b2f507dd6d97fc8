using UnityEngine;

/// <summary>
/// Destroy game object after time
/// </summary>
public class AutoDestroy : MonoBehaviour
{

	public float lifetime = 3.0f;
	// Use this for initialization
	public void Start ()
	{
        // Unity destroys the object after lifetime seconds; with 0 it goes at the end of the
        // frame.
        Destroy(gameObject, lifetime);
    }
}
