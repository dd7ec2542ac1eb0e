/*
 * Shows the current build index as the level name every frame and manages the help text: it hides
 * after timeToDisableHelpText seconds, and F1 toggles it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StatsUI : MonoBehaviour
{
    public Text levelNameUI;

    public Text helpText;

    public float timeToDisableHelpText = 3;

    private bool showHelp = true;

    private void Start()
    {
        Debug.Log("Start");

        // Without help text there is nothing to hide, so no timer starts.
        if (helpText)
        {
            StartCoroutine(DisableHelpText());
        }
    }

    private IEnumerator DisableHelpText()
    {
        Debug.Log("FadeOutHelpText");
        yield return new WaitForSeconds(timeToDisableHelpText);

        setShowHelp(false);
    }

    // Update is called once per frame
    private void Update()
    {
        //show level name in UI
        if (levelNameUI)
        {
            int idx = SceneManager.GetActiveScene().buildIndex;
            // The build index is shown directly, so index 2 reads "Level 2".
            levelNameUI.text = "Level " + idx;
        }
        // toggles once a press
        if (Input.GetKeyDown(KeyCode.F1))
        {
            setShowHelp(!showHelp);
        }
    }

    void setShowHelp(bool value)
    {
        Debug.Log("setShowHelp");
        // showHelp is kept even without helpText, so F1 toggling stays consistent.
        showHelp = value;
        if (helpText)
        {
            helpText.enabled = showHelp;
        }
    }
}
