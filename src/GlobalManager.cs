using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalManager : MonoBehaviour
{
	public float leaveStartScreenTime = 10f;

	// Use this for initialization
	void Start()
	{
		// Survives scene loads so the Return key and start-screen skipping work in every level.
		DontDestroyOnLoad(this);
		StartCoroutine(SkipStartScreen());
	}

	IEnumerator SkipStartScreen()
	{
		// Leaves the start screen after leaveStartScreenTime if the player has not already done so.
		yield return new WaitForSeconds(leaveStartScreenTime);
		if (SceneManager.GetActiveScene().buildIndex == 0)
		{
			SkipToNextScene();
		}
	}

	void Update()
	{
		// GetKeyDown is true only in the frame of the press, so one press skips one scene.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			SkipToNextScene();
		}

		if (Input.GetMouseButtonDown(0))
			if (SceneManager.GetActiveScene().buildIndex == 0)
			{
				SkipToNextScene();
			}
	}

	void SkipToNextScene()
	{
		// Requires a Canvas in every scene; FindObjectOfType returning null would throw here.
		Transform continueButton = FindObjectOfType<Canvas>().transform.FindChild("ContinueButton");
		if (continueButton)
		{
			continueButton.gameObject.SetActive(false);
		}

		Transform clearText = FindObjectOfType<Canvas>().transform.FindChild("ClearText");
		if (clearText)
		{
			clearText.gameObject.SetActive(false);
		}

		LoadNextScene();
	}

	/// <summary>
	/// After the last build index this wraps to the start screen at index 0.
	/// </summary>
	public static void LoadNextScene()
	{
		if (SceneManager.GetActiveScene().buildIndex < SceneManager.sceneCountInBuildSettings - 1)
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		}
		else
		{
			Debug.Log("Game finished!");
			SceneManager.LoadScene(0);
		}
	}
}
