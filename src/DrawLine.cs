/*
 * Traces a laser beam as a chain of objects: each DrawLine casts one 2D ray from its own position
 * along its direction, draws itself to the hit point or 100 units out, and reacts to what it
 * struck. Mirrors and prisms spawn further DrawLine objects from colour templates supplied by
 * LightSource, handing on direction, colour and width, and each of those continues the trace the
 * same way. A goal hit with an accepted colour reports to LightSource and, when that report
 * returns true, starts a delayed check that shows the win UI or loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Start point, direction and colour of one beam segment that a prism asks DrawLine to spawn.
/// </summary>
public struct LineDescription
{
	public LineDescription(Vector3 start, Vector3 dir, Color col)
	{
		startPoint = start;
		direction = dir;
		color = col;
	}

	public Vector3 startPoint;
	public Vector3 direction;
	public Color color;
}

public class DrawLine : MonoBehaviour
{
	public float width;
	/// <summary>
	/// Only x and y steer the 2D ray; z is carried into spawned beams and into the 100-unit
	/// fallback end point.
	/// </summary>
	public Vector3 direction = new Vector3(-1f, 1f, 1f);
	public Color color = Color.blue;

	/// <summary>
	/// Seconds to wait after a goal hit before checking whether all goals are lit.
	/// </summary>
	public float timeDelayForWin = 1f;

	private LineRenderer lineRenderer;

	private bool initialized; // to prevent endless multiplication of lazers

	void Start()
	{
		lineRenderer = GetComponent<LineRenderer>();

		if (!lineRenderer)
		{
			Debug.LogError("Missing LineRenderer component!");
		}
	}

	void Update()
	{
		// HitDetection runs once per beam object, on its first frame.
		if (!initialized)
		{
			HitDetection();
			initialized = true;
		}
	}

	void HitDetection()
	{
		Vector3 startPoint = transform.position;
		Debug.Log(
			"RenderLine: startPoint = (" + startPoint.x + ", " + startPoint.y
			+ "), direction = (" + direction.x + ", " + direction.y
			+ "), color = " + color + ", width = " + width);
		// Fallback end when nothing is hit, 100 direction lengths out: start (0,0,0) with (-1,1,1)
		// gives (-100,100,100).
		Vector3 endPoint = startPoint + direction * 100;

		RaycastHit2D hit = Physics2D.Raycast(startPoint, direction);

		//something was hit by the beam
		if (hit)
		{
			// Runs for every hit, not only mirrors, because it also cuts endPoint to the hit
			// point, so the drawn line stops at whatever the ray struck.
			HandleReflection(hit.collider.transform, hit, startPoint, out endPoint);
			HandleGoal(hit.collider.transform);
			HandlePrism(hit.collider);
		}

		//draw the line
		DrawColoredLine(startPoint, endPoint);
	}

	bool HandleGoal(Transform obj)
	{
		if (obj.tag == "Goal")
		{
			InputColorRestriction goalColor = obj.GetComponent<InputColorRestriction>();
			if (!goalColor || goalColor.IsValidInputColor(color))
			{
				Debug.Log("Hit the Goal");
				if (LightSource.IncreaseGoal()) // first time the goal has been hit
				{
					StartCoroutine(RepeatGoalCheckWithDelay());
					return true;
				}
			}
		}

		return false;
	}

	bool HandleReflection(Transform obj, RaycastHit2D hit, Vector3 startPoint, out Vector3 endPoint)
	{
		endPoint = hit.point;
		if (obj.tag == "Mirror")
		{
			Reflector reflector = hit.collider.GetComponent<Reflector>();
			if (reflector && reflector.CanReflect())
			{
				reflector.OnHit();
				DrawReflectedBeam(hit, endPoint);
			}

			// Returns true for any Mirror tag, even when the reflector refuses, so a spent mirror
			// still stops the beam without a bounce.
			return true;
		}

		return false;
	}

	bool HandlePrism(Collider2D obj)
	{
		if (obj.tag == "Prism")
		{
			// obj = Prism.EdgeCollider.Trigger
			// prism = Prism
			Transform prism = obj.transform.parent;
			// The hit collider is a child edge; its parent holds PrismScript, and the edge that
			// was hit decides which sides emit.
			PrismScript prismScript = prism.GetComponent<PrismScript>();
			if (prismScript)
			{
				if (prismScript.IsValidInputColor(color))
				{
					List<LineDescription> lineDesc;
					prismScript.GetLineDescriptionsForInputEdge(obj, out lineDesc);
					foreach (LineDescription desc in lineDesc)
					{
						InstantiateLine(desc.startPoint, desc.direction, desc.color, width);
					}
					return true;
				}
			}
		}
		return false;
	}

	void DrawReflectedBeam(RaycastHit2D hit, Vector3 reflectionPoint)
{
	//calculate the new end point after reflection bounce off
	Vector2 reflected = Vector2.Reflect(direction, hit.normal);
	// Reflect uses only x and y and mirrors across the normal: direction (-1,1) on normal (1,0)
	// gives (1,1); z is set to 1 for the new beam.
	Vector3 newDir = new Vector3(reflected.x, reflected.y, 1f);
	Debug.Log(
		"hit point: (" + reflectionPoint.x + ", " + reflectionPoint.y
		+ "), outVector: (" + newDir.x + ", " + newDir.y + ")");
	InstantiateLine(reflectionPoint, newDir, this.color, width);
}

	void InstantiateLine(Vector3 newStartPoint, Vector3 newDir, Color newColor, float newWidth)
	{
		// With no template for this colour, no beam is spawned and the chain ends here.
		GameObject template = LightSource.GetLineTemplateForColor(newColor);

		if (template)
		{
			//instantiate slightly outside the reflector collider
			GameObject lineObject = Instantiate(template, newStartPoint + newDir * 0.02f, Quaternion.identity);

			if (lineObject)
			{
				Debug.Log("Instantiated new line");
				DrawLine newLine = lineObject.GetComponent<DrawLine>();
				if (newLine)
				{
					// The new beam casts its own ray from these values when it runs HitDetection,
					// continuing the chain.
					newLine.direction = newDir;
					newLine.color = newColor;
					newLine.width = newWidth;
					Debug.Log("Set new line values");
				}
			}
		}
	}

	void DrawColoredLine(Vector3 startPoint, Vector3 endPoint)
	{
		if (lineRenderer)
		{
			lineRenderer.SetPosition(0, startPoint);
			lineRenderer.SetPosition(1, endPoint);
			lineRenderer.startWidth = width;
			lineRenderer.endWidth = width;
		}
	}

	IEnumerator RepeatGoalCheckWithDelay()
	{
		// The file name comes from the active scene, so each level writes a file under its own
		// name.
		Application.CaptureScreenshot(
			SceneManager.GetActiveScene().name + ".png");
		
		yield return new WaitForSeconds(timeDelayForWin);
		//check if maybe some other color is shining on the goal in the meantime
		if (LightSource.CheckAreAllGoalsHit())
		{
			//win animation with text before going to a next scene = win.
			Canvas canvas = FindObjectOfType<Canvas>();
			if (canvas)
			{
				// With 5 scenes in build settings numScenes is 4: index 3 shows Continue and
				// Clear, index 4 shows Restart and Finished.
				int numScenes = SceneManager.sceneCountInBuildSettings - 1; // minus start screen scene
				int currScene = SceneManager.GetActiveScene().buildIndex;
				if (currScene < numScenes)
				{
					canvas.transform.FindChild("ContinueButton").gameObject.SetActive(true);
					canvas.transform.FindChild("ClearText").gameObject.SetActive(true);
				}
				else
				{
					canvas.transform.FindChild("RestartButton").gameObject.SetActive(true);
					canvas.transform.FindChild("FinishedText").gameObject.SetActive(true);
				}
			}
			else
			{
				// Without a canvas there is no UI to show, so the next scene loads straight away.
				LoadNextScene();
			}
		}
	}

	void LoadNextScene()
	{
		Debug.Log("Current scene index: " + SceneManager.GetActiveScene().buildIndex);
		Debug.Log("Scene count: " + SceneManager.sceneCount);
		// The last build index wraps to scene 0: with 5 scenes, index 2 loads 3 and index 4 loads
		// 0.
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
