using UnityEngine;

/// <summary>
/// Sends the first beam segment of a level and keeps the count of goals reached since then.
/// </summary>
public class LightSource : MonoBehaviour
{
	public Vector3 direction = new Vector3(1f, 0f, 0f);
	public Color color;
	public float width = 0.1f;

	// one inactive template for each colour a level can show
	public GameObject[] lineTemplates;

	private static int goalsHit;

	void Start()
	{
		RefreshBeam();
	}

	/// <summary>
	/// Removes every beam segment and sends each light source's beam anew.
	/// </summary>
	public static void RefreshBeam()
	{
		foreach (DrawLine line in FindObjectsOfType<DrawLine>())
		{
			Destroy(line.gameObject);
		}

		foreach (Reflector reflector in FindObjectsOfType<Reflector>())
		{
			reflector.ResetHitCount();
		}

		goalsHit = 0;

		foreach (LightSource source in FindObjectsOfType<LightSource>())
		{
			GameObject template = GetLineTemplateForColor(source.color);
			if (template)
			{
				DrawLine line = Instantiate(template, source.transform.position, Quaternion.identity).GetComponent<DrawLine>();
				line.direction = source.direction;
				line.color = source.color;
				line.width = source.width;
			}
		}
	}

	public static GameObject GetLineTemplateForColor(Color color)
	{
		foreach (LightSource source in FindObjectsOfType<LightSource>())
		{
			foreach (GameObject template in source.lineTemplates)
			{
				if (template.GetComponent<DrawLine>().color == color)
				{
					return template;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns true for the first goal reached only, so that one win check starts.
	/// </summary>
	public static bool IncreaseGoal()
	{
		goalsHit++;
		return goalsHit == 1;
	}

	public static bool CheckAreAllGoalsHit()
	{
		return goalsHit >= GameObject.FindGameObjectsWithTag("Goal").Length;
	}
}
