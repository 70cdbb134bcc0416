// Stand-in for the Unity engine: objects, components, their lifecycle and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public class Object {
		public string name;

		public static GameObject Instantiate(GameObject original) {
			var clone = original.Clone();
			if (clone.activeSelf) {
				clone.Activation(true);
			}
			return clone;
		}

		public static void Destroy(GameObject obj) {
			Engine.destroyed.Add(obj);
		}
	}

	public class GameObject : Object {
		public static List<GameObject> all = new List<GameObject>();
		public Transform transform;
		public int layer;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name, params Type[] components) {
			this.name = name;
			all.Add(this);
			AddComponent(typeof(Transform));
			foreach (var type in components) {
				AddComponent(type);
			}
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// A RectTransform takes the place of the Transform of a new object.
		public Component AddComponent(Type type) {
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			if (component is Transform) {
				components.Remove(transform);
				transform = (Transform)component;
			}
			components.Add(component);
			if (activeInHierarchy && component is MonoBehaviour) {
				((MonoBehaviour)component).Wake();
			}
			return component;
		}

		public T GetComponent<T>() {
			foreach (var component in components) {
				if (component is T) {
					return (T)(object)component;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() {
			if (!activeInHierarchy) {
				return new T[0];
			}
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public void SetActive(bool value) {
			var wasActive = activeInHierarchy;
			activeSelf = value;
			if (wasActive != activeInHierarchy) {
				Activation(value);
			}
		}

		internal void Activation(bool active) {
			foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) {
				if (active) {
					behaviour.Wake();
				} else {
					behaviour.Sleep();
				}
			}
			foreach (var child in transform.children.ToList()) {
				if (child.gameObject.activeSelf) {
					child.gameObject.Activation(active);
				}
			}
		}

		internal GameObject Clone() {
			var clone = new GameObject(name) { layer = layer, activeSelf = activeSelf };
			clone.components.Clear();
			foreach (var component in components) {
				var copy = component.Copy();
				copy.gameObject = clone;
				clone.components.Add(copy);
			}
			clone.transform = clone.GetComponent<Transform>();
			foreach (var child in transform.children) {
				child.gameObject.Clone().transform.SetParent(clone.transform, false);
			}
			return clone;
		}

		internal void Forget() {
			all.Remove(this);
			foreach (var child in transform.children) {
				child.gameObject.Forget();
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.GetComponentsInChildren<T>();
		}

		internal virtual Component Copy() {
			return (Component)MemberwiseClone();
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Transform parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 lossyScale {
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get {
				var world = localPosition;
				for (var t = parent; t != null; t = t.parent) {
					// World position folds in each parent's offset and scale only. There is no
					// rotation here, unlike Unity's Transform.
					world = t.localPosition + Vector3.Scale(t.localScale, world);
				}
				return world;
			}
			set {
				if (parent == null) {
					localPosition = value;
				} else {
					var scale = parent.lossyScale;
					var delta = value - parent.position;
					localPosition = new Vector3(delta.x / scale.x, delta.y / scale.y, delta.z / scale.z);
				}
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild(int index) {
			return children[index];
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}

		public void SetParent(Transform newParent, bool worldPositionStays) {
			var wasActive = gameObject.activeInHierarchy;
			var worldPosition = position;
			parent?.children.Remove(this);
			parent = newParent;
			parent?.children.Add(this);
			// Only the world position is kept. Unity also keeps the world rotation and scale when
			// worldPositionStays is true.
			if (worldPositionStays) {
				position = worldPosition;
			}
			if (wasActive != gameObject.activeInHierarchy) {
				gameObject.Activation(!wasActive);
			}
		}

		public void DetachChildren() {
			foreach (var child in children) {
				child.parent = null;
			}
			children.Clear();
		}

		internal override Component Copy() {
			var copy = (Transform)base.Copy();
			copy.parent = null;
			copy.children = new List<Transform>();
			return copy;
		}
	}

	public class RectTransform : Transform {
		// A rect of no size at the transform's position.
		public void GetWorldCorners(Vector3[] corners) {
			for (int i = 0; i < corners.Length; i++) {
				corners[i] = position;
			}
		}
	}

	public class WaitForSeconds {
		internal float end;

		public WaitForSeconds(float seconds) {
			end = Time.time + seconds;
		}
	}

	public class WaitForSecondsRealtime : WaitForSeconds {
		/// <summary>
		/// Runs on game time like WaitForSeconds, unlike Unity, where it uses unscaled real time.
		/// </summary>
		public WaitForSecondsRealtime(float seconds) : base(seconds) {
		}
	}

	public class MonoBehaviour : Component {
		bool _enabled = true;
		bool awake;
		internal bool started;
		// Each running coroutine with the time at which it goes on.
		Dictionary<IEnumerator, float> coroutines = new Dictionary<IEnumerator, float>();

		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled != value && awake && gameObject.activeInHierarchy) {
					Call(value ? "OnEnable" : "OnDisable");
				}
				_enabled = value;
			}
		}

		public static void print(object message) {
			Debug.Log(message);
		}

		/// <summary>
		/// Returns nothing, unlike Unity, which returns a Coroutine handle. The first step runs at
		/// once, as in Unity.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Step(routine);
		}

		public void StopCoroutine(IEnumerator routine) {
			coroutines.Remove(routine);
		}

		public void StopAllCoroutines() {
			coroutines.Clear();
		}

		void Step(IEnumerator routine) {
			if (!routine.MoveNext()) {
				coroutines.Remove(routine);
			} else {
				var wait = routine.Current as WaitForSeconds;
				// A routine that yields null resumes at the next StepCoroutines, which falls in
				// the same frame when it was started from Update. A yielded IEnumerator is not run
				// as a nested routine. Unity resumes yield null on the next frame and waits for a
				// nested routine to finish.
				coroutines[routine] = wait == null ? 0f : wait.end;
			}
		}

		internal void StepCoroutines() {
			foreach (var routine in coroutines.Keys.ToList()) {
				if (coroutines.TryGetValue(routine, out var resume) && Time.time >= resume) {
					Step(routine);
				}
			}
		}

		internal void Wake() {
			if (!awake) {
				awake = true;
				Call("Awake");
			}
			if (_enabled && gameObject.activeInHierarchy) {
				Call("OnEnable");
			}
		}

		internal void Sleep() {
			if (_enabled && awake) {
				Call("OnDisable");
			}
			coroutines.Clear();
		}

		internal void Call(string method) {
			for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
				var info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
				if (info != null) {
					info.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
					return;
				}
			}
		}

		internal override Component Copy() {
			var copy = (MonoBehaviour)base.Copy();
			copy.awake = false;
			copy.started = false;
			copy.coroutines = new Dictionary<IEnumerator, float>();
			return copy;
		}
	}

	// The frame loop that the engine runs; the start calls it.
	public static class Engine {
		internal static List<GameObject> destroyed = new List<GameObject>();

		// Runs the action on the enabled behaviours of active objects, each checked again just before.
		static void Each(Action<MonoBehaviour> action) {
			foreach (var behaviour in GameObject.all.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList()) {
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
					action(behaviour);
				}
			}
		}

		public static void Frame() {
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Each(b => {
				if (!b.started) {
					b.started = true;
					b.Call("Start");
				}
			});
			Each(b => b.Call("Update"));
			Each(b => b.StepCoroutines());
			// Destroyed objects get OnDisable but never OnDestroy, unlike Unity, which calls
			// OnDestroy.
			foreach (var obj in destroyed) {
				if (obj.activeInHierarchy) {
					obj.Activation(false);
				}
				obj.transform.parent?.children.Remove(obj.transform);
				obj.Forget();
			}
			destroyed.Clear();
		}

		// A new start of the program: no objects, time from zero, PlayerPrefs read again from their file.
		public static void Reset() {
			GameObject.all.Clear();
			destroyed.Clear();
			Time.time = 0f;
			Time.frameCount = 0;
			Application.quit = false;
			PlayerPrefs.Reload();
		}
	}

	public static class Time {
		public static float time;
		/// <summary>
		/// A fixed step of 1/30 s per frame, where Unity measures each frame.
		/// </summary>
		public static float deltaTime = 1f / 30f;
		public static int frameCount;
	}

	public enum SystemLanguage { English, French, German, Russian, Unknown }

	public static class Application {
		public static int targetFrameRate;
		public static bool quit;
		public static SystemLanguage systemLanguage = Language(Environment.GetEnvironmentVariable("LANG") ?? "");

		static SystemLanguage Language(string lang) {
			foreach (var pair in new Dictionary<string, SystemLanguage> { { "en", SystemLanguage.English }, { "fr", SystemLanguage.French }, { "de", SystemLanguage.German }, { "ru", SystemLanguage.Russian } }) {
				if (lang.StartsWith(pair.Key)) {
					return pair.Value;
				}
			}
			return SystemLanguage.Unknown;
		}

		public static void Quit() {
			// Only sets a flag; Unity's Quit closes the player.
			quit = true;
		}

		public static void OpenURL(string url) {
			Debug.Log("open url " + url);
		}
	}

	public static class Screen {
		public static int width = 720;
		public static int height = 1280;
	}

	public static class Debug {
		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}
	}

	// Kept in a JSON file, so that a second start finds them.
	public static class PlayerPrefs {
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "TilesPuzzle", "PlayerPrefs.json");
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs {
			get { return prefs ??= File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>(); }
		}

		internal static void Reload() {
			prefs = null;
		}

		public static string GetString(string key, string defaultValue) {
			return Prefs.TryGetValue(key, out var value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) {
			Prefs[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonSerializer.Serialize(prefs));
		}

		public static float GetFloat(string key, float defaultValue) {
			return float.Parse(GetString(key, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value) {
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue) {
			// Ints go through the float text, so values beyond 2^24 lose precision. Unity stores
			// ints apart from floats.
			return (int)GetFloat(key, defaultValue);
		}

		public static void SetInt(string key, int value) {
			SetFloat(key, value);
		}
	}

	public static class JsonUtility {
		/// <summary>
		/// System.Text.Json also writes public properties that have setters, which Unity's
		/// JsonUtility leaves out.
		/// </summary>
		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

		public static string ToJson(object obj) {
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json) {
			return JsonSerializer.Deserialize<T>(json, options);
		}
	}
}
