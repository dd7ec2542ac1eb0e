using System.Collections;
using UnityEngine;

public class RotateOnClick : MonoBehaviour
{

	public int zRotation = 15;
	public float mouseHoldRotateDelay = 0.5f;

	private bool isRotating = false;

	void OnMouseDown()
	{
		// A zRotation of 0 skips the instant turn and the sound, but the hold-repeat coroutine
		// still runs.
		if (zRotation != 0)
		{
			//rotate instantly, otherwise see the difference at a single click in behaviour (would have to wait for mouseHoldRotateDelay)
			Rotate();

			//rotate sound
			GetComponent<AudioSource>().Play();
		}
		// Each tick starts the next one, so holding the button keeps rotating every
		// mouseHoldRotateDelay seconds until release.
		StartCoroutine(RotateWithDelay());
		isRotating = true;
	}

	void OnMouseUp()
	{
		isRotating = false;
		// ends the hold chain, so a quick second press starts only its own
		StopAllCoroutines();
	}

	IEnumerator RotateWithDelay()
	{
		yield return new WaitForSeconds(mouseHoldRotateDelay);
		if (isRotating)
		{
			Rotate();
			StartCoroutine(RotateWithDelay());
		}
	}

	void Rotate()
	{
		transform.Rotate(0, 0, zRotation);
		// The beam paths depend on mirror angles, so they are rebuilt after every turn.
		LightSource.RefreshBeam();
	}
}
