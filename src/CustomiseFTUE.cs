/*
 * Copies the given button into the overlay's holder at its anchor and gives the copy the overlay,
 * so pressing the copy removes the overlay.
 */
using UnityEngine;

public class CustomiseFTUE : MonoBehaviour {
	public Transform m_buttonHolder;

	public void Init(GameObject buttonObject,

		GameObject ftueObject) {

		GameObject newButtonObject = Instantiate(buttonObject, m_buttonHolder.transform, false);
		RectTransform rectTransform = newButtonObject.GetComponent<RectTransform>();
		rectTransform.anchoredPosition = new Vector2(0f, 0f);

		CustomiseButton customiseButton = newButtonObject.GetComponent<CustomiseButton>();
		customiseButton.SetFTUEObject(ftueObject);
	}
}
