/*
 * Button handler that loads the next scene, then hides the Continue button and Clear text on the
 * canvas.
 */
using UnityEngine;

public class UI : MonoBehaviour 
{
    public void KLICK()
    {
        Debug.Log("Button clicked");
        GlobalManager.LoadNextScene();
		Canvas canvas = FindObjectOfType<Canvas>();
		canvas.transform.FindChild("ContinueButton").gameObject.SetActive(false);
		canvas.transform.FindChild("ClearText").gameObject.SetActive(false);
	}
}
