// Stand-in for the Unity engine (UnityEngine): only the members the scripts call, with the frame loop
// that a host drives. It is not the engine; it lets the scripts run outside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class SerializeField : Attribute { }

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class Object
	{
		private string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// Destroys at once, while Unity's Destroy waits until the end of the current frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			DestroyImmediate(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			// Destroying a component here destroys its whole GameObject, unlike Unity, which
			// removes only that component.
			GameObject gameObject = obj as GameObject ?? (obj as Component)?.gameObject;
			if (gameObject != null)
			{
				gameObject.transform.parent = null;
				gameObject.Destroyed();
			}
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed;
			bool bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return obj != null;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class GameObject : Object
	{
		/// <summary>Every live object of the scene, in the order it was made.</summary>
		public static readonly List<GameObject> all = new List<GameObject>();
		private readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			all.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			// Only sets the flag, unlike Unity, which calls OnEnable or OnDisable at once. Here a
			// first activation gets Awake and OnEnable from the next Frame, and later changes call
			// nothing.
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			return Attach((Component)Activator.CreateInstance(type));
		}

		private Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : class
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
		{
			if (!activeSelf && !includeInactive)
			{
				return new T[0];
			}
			return components.OfType<T>()
				.Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
				.ToArray();
		}

		internal IEnumerable<Component> Components
		{
			get { return components; }
		}

		internal void Destroyed()
		{
			foreach (Transform child in transform.children.ToList())
			{
				child.gameObject.Destroyed();
			}
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
			{
				EngineLoop.Disable(behaviour);
			}
			destroyed = true;
			components.ForEach(component => component.destroyed = true);
			all.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
		}

		public T GetComponent<T>() where T : class
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : class
		{
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		/// <summary>
		/// The coroutine belongs to the loop, not to the behaviour: unlike Unity, destroying the
		/// behaviour or deactivating its object does not stop it.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineLoop.StartCoroutine(routine);
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				// Keeps localPosition, so the world position changes, while Unity's parent setter
				// keeps the world position instead.
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Vector3 position
		{
			// Adds local positions up the chain and ignores rotation and scale, which Unity
			// applies.
			get { return parent == null ? localPosition : parent.position + localPosition; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 pivot;
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}

	public class Coroutine
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingFor;
		internal bool done;
	}

	public class WaitForSeconds
	{
		internal readonly float until;

		public WaitForSeconds(float seconds)
		{
			until = Time.time + seconds;
		}
	}

	/// <summary>
	/// What the engine does each frame: wakes and starts behaviours, calls Update, resumes coroutines.
	/// The host calls Frame, Settle and Unload.
	/// </summary>
	public static class EngineLoop
	{
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		private static void Call(MonoBehaviour behaviour, string method, params object[] args)
		{
			var key = (behaviour.GetType(), method);
			if (!methods.TryGetValue(key, out MethodInfo info))
			{
				info = methods[key] = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			try
			{
				info?.Invoke(behaviour, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}

		private static List<MonoBehaviour> Active()
		{
			return GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
		}

		public static int frameCount;

		public static void Frame(float deltaTime = 1f / 30f)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			// Coroutines started during this frame first resume in the next one.
			List<Coroutine> running = coroutines.ToList();
			foreach (MonoBehaviour behaviour in Active().Where(b => !b.awoken))
			{
				behaviour.awoken = true;
				// Awake and OnEnable run at the start of the next Frame rather than when the
				// component is added, as they would in Unity.
				Call(behaviour, "Awake");
				Call(behaviour, "OnEnable");
			}
			foreach (MonoBehaviour behaviour in Active().Where(b => !b.started))
			{
				behaviour.started = true;
				Call(behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in Active())
			{
				Call(behaviour, "Update");
			}
			foreach (Coroutine coroutine in running)
			{
				if (Ready(coroutine.waitingFor))
				{
					Step(coroutine);
				}
			}
			coroutines.RemoveAll(coroutine => coroutine.done);
			Input.keysDown.Clear();
		}

		/// <summary>The app goes to the background or comes back.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour behaviour in Active())
			{
				Call(behaviour, "OnApplicationPause", paused);
			}
		}

		/// <summary>Runs frames until no coroutine waits for a download any more.</summary>
		public static void Settle()
		{
			do
			{
				foreach (WWW www in coroutines.Select(c => c.waitingFor).OfType<WWW>().ToList())
				{
					www.task.Wait();
				}
				Frame();
			}
			while (coroutines.Any(c => c.waitingFor is WWW));
		}

		public static void Unload()
		{
			foreach (GameObject gameObject in GameObject.all.ToList())
			{
				if (gameObject.transform.parent == null)
				{
					gameObject.Destroyed();
				}
			}
			coroutines.Clear();
		}

		internal static void Disable(MonoBehaviour behaviour)
		{
			if (behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
			{
				Call(behaviour, "OnDisable");
			}
		}

		internal static Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine();
			coroutine.stack.Push(routine);
			Step(coroutine);
			if (!coroutine.done)
			{
				coroutines.Add(coroutine);
			}
			return coroutine;
		}

		private static bool Ready(object wait)
		{
			return wait == null
				|| (wait is WaitForSeconds seconds && Time.time >= seconds.until)
				|| (wait is WWW www && www.isDone && frameCount > www.startFrame + 1)
				|| (wait is Coroutine coroutine && coroutine.done);
		}

		private static void Step(Coroutine coroutine)
		{
			while (coroutine.stack.Count > 0)
			{
				bool more;
				try
				{
					more = coroutine.stack.Peek().MoveNext();
				}
				catch (Exception e)
				{
					Debug.Log(e);
					break;
				}
				if (!more)
				{
					coroutine.stack.Pop();
					continue;
				}
				if (coroutine.stack.Peek().Current is IEnumerator nested)
				{
					coroutine.stack.Push(nested);
					continue;
				}
				coroutine.waitingFor = coroutine.stack.Peek().Current;
				return;
			}
			coroutine.done = true;
			coroutine.waitingFor = null;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white
		{
			get { return new Color(1, 1, 1, 1); }
		}

		public static Color green
		{
			get { return new Color(0, 1, 0, 1); }
		}

		public override string ToString()
		{
			return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")";
		}
	}

	public static class ColorUtility
	{
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color();
			// Accepts only "#RRGGBB"; Unity also takes #RGB, #RGBA, #RRGGBBAA and colour names.
			if (htmlString.Length != 7 || htmlString[0] != '#' || !int.TryParse(htmlString.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out int rgb))
			{
				return false;
			}
			color = new Color((rgb >> 16) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1);
			return true;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string property, Color value)
		{
			properties[property] = value;
		}

		public void SetFloat(string property, float value)
		{
			properties[property] = value;
		}

		public Color GetColor(string property)
		{
			return properties.TryGetValue(property, out object value) ? (Color)value : new Color();
		}

		public float GetFloat(string property)
		{
			return properties.TryGetValue(property, out object value) ? (float)value : 0;
		}
	}

	public class Sprite : Object { }

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		public static float Range(float min, float max)
		{
			// The maximum is never returned here, unlike Unity's float Range, which includes it.
			return min + (float)random.NextDouble() * (max - min);
		}

		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator LayerMask(int mask)
		{
			return new LayerMask { value = mask };
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
		public float distance;
	}

	public class Collider : Component { }

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public static class Physics
	{
		/// <summary>Every layer but layer 2, Ignore Raycast.</summary>
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>The nearest active sphere collider that the ray (with a unit direction) meets.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = maxDistance };
			foreach (GameObject gameObject in GameObject.all.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0))
			{
				// Only sphere colliders count, and their radius ignores the object's scale, unlike
				// in Unity.
				SphereCollider collider = gameObject.GetComponent<SphereCollider>();
				if (collider == null)
				{
					continue;
				}
				Vector3 toCentre = gameObject.transform.position - ray.origin;
				float along = Vector3.Dot(toCentre, ray.direction);
				float miss = Vector3.Dot(toCentre, toCentre) - along * along;
				float distance = along - (float)Math.Sqrt(Math.Max(0, collider.radius * collider.radius - miss));
				if (miss <= collider.radius * collider.radius && distance >= 0 && distance < hitInfo.distance)
				{
					hitInfo = new RaycastHit { transform = gameObject.transform, distance = distance };
				}
			}
			return hitInfo.transform != null;
		}
	}

	public static class Debug
	{
		/// <summary>What was logged, for the host and the tests to read.</summary>
		public static readonly List<string> lines = new List<string>();

		public static void Log(object message)
		{
			lines.Add(message + string.Empty);
			Console.WriteLine(message);
		}
	}

	public enum RuntimePlatform
	{
		WindowsEditor,
		Android,
		IPhonePlayer
	}

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>
		/// Always Android here, while Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool quit;

		/// <summary>Saved data go under the folder that the SECTOR_DATA setting names.</summary>
		public static string persistentDataPath = Environment.GetEnvironmentVariable("SECTOR_DATA") ?? "saves";

		public static void Quit()
		{
			// Only sets the flag that Program's loop checks, while Unity closes the player.
			quit = true;
			Debug.Log("Application quit");
		}

		public static void OpenURL(string url)
		{
			// Only logs the URL, while Unity opens it.
			Debug.Log("Open URL: " + url);
		}
	}

	public static class Screen
	{
		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft;
		public static bool autorotateToLandscapeRight;
	}

	public enum KeyCode
	{
		Escape,
		Menu
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown
	}

	public static class Input
	{
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		/// <summary>
		/// Writable here so that commands can turn the device; in Unity it is read-only and
		/// reported by the device.
		/// </summary>
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel = "Stand-in phone";
		public static string operatingSystem = Environment.OSVersion.ToString();
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
	}
}
