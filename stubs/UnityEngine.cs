// A stand-in for the Unity engine: only the members that src/ calls, and what the start and the
// tests need to lay out scenes and drive frames. There is no renderer, sound device or editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 Reflect(Vector2 d, Vector2 n)
		{
			float dot = 2 * (d.x * n.x + d.y * n.y);
			return new Vector2(d.x - dot * n.x, d.y - dot * n.y);
		}
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
	}

	public struct Quaternion
	{
		public static Quaternion identity;
	}

	public struct Color
	{
		public float r, g, b, a;
		/// <summary>
		/// Color equality below compares the four floats exactly, while Unity's Color == treats
		/// colours within a small epsilon as equal.
		/// </summary>
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color blue => new Color(0, 0, 1);
		public static bool operator ==(Color p, Color q) => p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a;
		public static bool operator !=(Color p, Color q) => !(p == q);
		public override bool Equals(object o) => o is Color c && c == this;
		public override int GetHashCode() => (r, g, b, a).GetHashCode();
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class Application
	{
		/// <summary>
		/// Does nothing here, while Unity writes a PNG of the game view to the file.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum KeyCode { None, Return, F1 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => key == Engine.key;
		/// <summary>
		/// True only in a frame that Engine.Frame was given an object to press, so a press on empty
		/// space is never seen, unlike Unity, which reports any left-button press.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown != null;
	}

	public class Object
	{
		internal bool destroyed;
		internal virtual bool Gone => destroyed;
		public static implicit operator bool(Object o) => o != null && !o.Gone;

		/// <summary>
		/// Unlike Unity, the rotation argument is ignored, child objects are not copied and the
		/// clone is active even when the original is inactive.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject, copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.transform.position = position;
			foreach (Component c in source.components.Where(c => !(c is Transform)))
			{
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			return copy as T;
		}

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		/// <summary>
		/// Takes effect at once, not at the end of the frame as in Unity; for a component it only
		/// sets a flag that Gone does not read, so the component stays, where Unity removes it.
		/// </summary>
		public static void Destroy(Object o)
		{
			o.destroyed = true;
			Engine.objects.Remove(o as GameObject);
		}

		public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).kept = true;
	}

	public class GameObject : Object
	{
		public string name, tag = "Untagged";
		public bool activeSelf = true;
		internal bool kept;
		internal List<Component> components = new List<Component>();
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool Gone => gameObject.destroyed;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 position;
		internal float angle;
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set { parentTransform = value; value?.children.Add(this); }
		}

		public Vector3 up => new Vector3(-MathF.Sin(angle * MathF.PI / 180), MathF.Cos(angle * MathF.PI / 180), 0);
		/// <summary>
		/// Only the z angle is kept, and x and y are ignored, unlike Unity.
		/// </summary>
		public void Rotate(float x, float y, float z) => angle += z;
		public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
		public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
	}

	public class Canvas : Behaviour { }

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		/// <summary>
		/// No sound is made, and isPlaying stays true from then on, where Unity clears it when the
		/// clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
	}

	public class LineRenderer : Component
	{
		public float startWidth, endWidth;
		Vector3 start, end;
		/// <summary>
		/// Only two points are held: any index other than 0 sets the end, unlike Unity's list of
		/// positionCount points.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { if (index == 0) start = position; else end = position; }
		public Vector3 GetPosition(int index) => index == 0 ? start : end;
	}

	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		// Nearest box in front of the origin; a box the origin lies in is not hit.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			RaycastHit2D nearest = new RaycastHit2D();
			float nearestT = float.MaxValue;
			foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
			{
				float a = box.transform.angle * MathF.PI / 180, cos = MathF.Cos(a), sin = MathF.Sin(a);
				float ox = origin.x - box.transform.position.x, oy = origin.y - box.transform.position.y;
				// origin and direction in the box's own axes
				float[] o = { ox * cos + oy * sin, oy * cos - ox * sin };
				float[] d = { direction.x * cos + direction.y * sin, direction.y * cos - direction.x * sin };
				float[] half = { box.size.x / 2, box.size.y / 2 };
				float enter = float.MinValue, exit = float.MaxValue;
				int axis = 0;
				for (int i = 0; i < 2; i++)
				{
					if (d[i] == 0)
					{
						if (Math.Abs(o[i]) > half[i]) exit = float.MinValue;
						continue;
					}
					float t1 = (-Math.Sign(d[i]) * half[i] - o[i]) / d[i], t2 = (Math.Sign(d[i]) * half[i] - o[i]) / d[i];
					if (t1 > enter) { enter = t1; axis = i; }
					exit = Math.Min(exit, t2);
				}
				if (enter < 0 || enter > exit || enter >= nearestT) continue;
				nearestT = enter;
				float nx = axis == 0 ? -Math.Sign(d[0]) : 0, ny = axis == 1 ? -Math.Sign(d[1]) : 0;
				nearest.collider = box;
				nearest.point = new Vector2(origin.x + direction.x * enter, origin.y + direction.y * enter);
				nearest.normal = new Vector2(nx * cos - ny * sin, nx * sin + ny * cos);
			}
			return nearest;
		}
	}

	// The engine's part that the host (the start, the tests) drives: scenes in build order, frames
	// of a fixed length, and the input of each frame.
	public static class Engine
	{
		public static float deltaTime = 0.02f, time;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static (string name, Action layout)[] scenes;
		internal static int activeScene, pendingScene = -1;
		internal static KeyCode key;
		internal static GameObject mouseDown;
		internal static List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

		public static void Start(params (string name, Action layout)[] buildScenes)
		{
			objects.Clear();
			routines.Clear();
			time = 0;
			scenes = buildScenes;
			Load(0);
		}

		static void Load(int index)
		{
			foreach (GameObject o in objects.Where(o => !o.kept).ToArray())
				Object.Destroy(o);
			activeScene = index;
			pendingScene = -1;
			scenes[index].layout();
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine.MoveNext())
				routines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}

		static void Send(MonoBehaviour b, string message) =>
			b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);

		static void Send(GameObject o, string message)
		{
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
				Send(b, message);
		}

		public static void Frame(KeyCode pressed = KeyCode.None, GameObject down = null, GameObject up = null)
		{
			key = pressed;
			mouseDown = down;
			MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started && b))
			{
				b.started = true;
				Send(b, "Start");
			}
			if (down) Send(down, "OnMouseDown");
			if (up)
			{
				Send(up, "OnMouseUp");
				up.GetComponent<UI.Button>()?.onClick();
			}
			foreach (MonoBehaviour b in behaviours.Where(b => b))
				Send(b, "Update");
			foreach (var r in routines.ToArray())
			{
				if (!r.owner) routines.Remove(r);
				else if (r.wake <= time + 0.0001f)
				{
					routines.Remove(r);
					Resume(r.owner, r.routine);
				}
			}
			time += deltaTime;
			key = KeyCode.None;
			mouseDown = null;
			if (pendingScene >= 0) Load(pendingScene);
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 0.0001f; t += deltaTime)
				Frame();
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}

	// Its click calls the handler it is given, as a scene's OnClick list does.
	public class Button : Component
	{
		public Action onClick;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings => Engine.scenes.Length;
		public static int sceneCount => 1;
		public static Scene GetActiveScene() => new Scene { name = Engine.scenes[Engine.activeScene].name, buildIndex = Engine.activeScene };
		public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
	}
}
