// Stand-in for the game engine's core (UnityEngine): objects, components, scripts, messages,
// Invoke, coroutines, scenes and the frame loop. Written from the game's calls; not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) { }
	}

	public class Object {
		private string objectName;
		[NonSerialized] internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			return dead(a) || dead(b) ? dead(a) && dead(b) : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !dead(o); }

		public override bool Equals(object o) { return base.Equals(o); }

		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj, float t = 0f) {
			Engine.destroyAt.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.kept = true;
		}

		/// <summary>A live copy of a GameObject, or of a component's GameObject returning the matching
		/// component; references into the original hierarchy point into the copy.</summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object>();
			Engine.building++;
			GameObject copy = cloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			// The rotation argument is not used, unlike Unity, which gives the copy that rotation.
			copy.transform.position = position;
			foreach (var pair in map.ToList()) {
				if (pair.Key is Component && !(pair.Key is Transform)) copyFields(pair.Key, pair.Value, map);
			}
			Engine.building--;
			Engine.wake(copy);
			return (T)map[original];
		}

		static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag;
			copy.active = source.active;
			if (source.transform is RectTransform rect) copy.AddComponent<RectTransform>().anchoredPosition = rect.anchoredPosition;
			map[source.transform] = copy.transform;
			copy.transform.setParent(parent);
			copy.transform.localPosition = source.transform.localPosition;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				made.gameObject = copy;
				copy.components.Add(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children) cloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		// Scripts keep their public fields, stand-in components all their state.
		static void copyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Only public fields of scripts are copied, unlike Unity, which also copies
					// private fields marked SerializeField.
					if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || t.Assembly == typeof(Object).Assembly)) continue;
					object value = f.GetValue(from);
					if (value is Object o && map.ContainsKey(o)) {
						value = map[o];
					} else if (value is Object[] array) {
						Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
						for (int i = 0; i < array.Length; i++) copy.SetValue(array[i] != null && map.ContainsKey(array[i]) ? map[array[i]] : array[i], i);
						value = copy;
					}
					// Values other than objects and object arrays are assigned as they are. Lists,
					// float arrays and similar stay shared between the original and the copy,
					// unlike Unity, which gives the copy its own.
					f.SetValue(to, value);
				}
			}
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, prefab, kept;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name = "GameObject") {
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy {
			get { return active && !prefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			active = value;
			// No OnEnable or OnDisable is ever called here, unlike Unity, which calls them when an
			// object is shown or hidden.
			if (value) Engine.wake(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (GetComponent(need.type) == null) AddComponent(need.type);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			if (c is Transform t) {
				// A RectTransform takes the place of the plain Transform, keeping its place in the tree.
				Transform old = transform;
				if (old != null) {
					t.take(old);
					components.Remove(old);
				}
				transform = t;
			}
			components.Add(c);
			if (c is MonoBehaviour) Engine.wake(this);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public void SendMessage(string methodName) { Engine.message(new[] { this }, methodName, Engine.NoArgument, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Engine.message(new[] { this }, methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, Engine.NoArgument, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, Engine.NoArgument, options); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) {
			Engine.message(Engine.tree(this).Where(g => g.activeInHierarchy).ToList(), methodName, value, options);
		}
	}

	public class Component : Object {
		[NonSerialized] public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, started;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) {
			Engine.invokes.Add(new Engine.Call { target = this, method = methodName, due = Time.time + time, frame = Engine.frame });
		}

		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(c => c.target == this && c.method == methodName); }

		public void StartCoroutine(IEnumerator routine) {
			var run = new Engine.Routine { owner = this, steps = routine };
			if (Engine.step(run)) Engine.routines.Add(run);
		}

		public void StartCoroutine(string methodName) {
			StartCoroutine((IEnumerator)Engine.call(this, methodName, Engine.NoArgument));
		}
	}

	/// <summary>Stand-in only: the world, the frame loop and scene loading that the engine runs.</summary>
	public static class Engine {
		public const float FrameTime = 1f / 60f;
		internal static readonly object NoArgument = new object();
		public static List<GameObject> objects = new List<GameObject>();
		public static string sceneName = "";
		static bool paused;

		internal static int building, frame;
		internal static List<KeyValuePair<Object, float>> destroyAt = new List<KeyValuePair<Object, float>>();
		internal static List<Call> invokes = new List<Call>();
		internal static List<Routine> routines = new List<Routine>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string pendingScene;
		static float levelLoadTime;
		static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();

		internal class Call { public MonoBehaviour target; public string method; public float due; public int frame; }
		internal class Routine { public MonoBehaviour owner; public IEnumerator steps; }

		internal static float timeSinceLevelLoad { get { return Time.time - levelLoadTime; } }

		/// <summary>An empty world at time zero, for each test.</summary>
		public static void Reset() {
			foreach (GameObject g in objects) kill(g);
			objects.Clear();
			destroyAt.Clear();
			invokes.Clear();
			routines.Clear();
			touching.Clear();
			scenes.Clear();
			pendingScene = null;
			sceneName = "";
			paused = false;
			frame = 0;
			Time.time = Time.realtimeSinceStartup = levelLoadTime = 0f;
			Input.Release();
			Input.back = false;
			Random.generator = new System.Random(1);
			PlayerPrefs.values = null;
			Social.reset();
			AudioListener.volume = 1f;
			Soomla.Store.StoreInventory.balances.Clear();
			GoogleMobileAds.Api.Ad.noFill = false;
		}

		public static void Register(string name, Action build) { scenes[name] = build; }

		/// <summary>Takes the template out of the world: no Awake, Start or Update.</summary>
		public static GameObject MakePrefab(GameObject go) {
			foreach (GameObject g in tree(go)) {
				g.prefab = true;
				objects.Remove(g);
			}
			return go;
		}

		internal static void loadScene(string name) { pendingScene = name; }

		/// <summary>Builds a registered scene at once, as the engine does at launch.</summary>
		public static void LoadScene(string name) {
			foreach (GameObject g in objects.Where(g => !root(g).kept).ToList()) {
				kill(g);
				objects.Remove(g);
			}
			invokes.RemoveAll(c => c.target.destroyed);
			sceneName = name;
			levelLoadTime = Time.time;
			building++;
			int first = objects.Count;
			scenes[name]();
			building--;
			foreach (GameObject g in objects.Skip(first).ToList()) wake(g, false);
		}

		/// <summary>Lets this much game time pass in frames; while paused only real time passes.</summary>
		public static void Run(float seconds) {
			if (paused) {
				Time.realtimeSinceStartup += seconds;
				return;
			}
			for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / FrameTime)); i++) Frame();
		}

		public static void Pause(bool pause) {
			paused = pause;
			foreach (MonoBehaviour m in scripts(false)) call(m, "OnApplicationPause", pause, false);
		}

		public static void Frame() {
			frame++;
			Time.time += FrameTime;
			Time.realtimeSinceStartup += FrameTime;
			List<MonoBehaviour> fresh;
			while ((fresh = scripts(false).Where(m => m.enabled && !m.started).ToList()).Count > 0) {
				foreach (MonoBehaviour m in fresh) {
					m.started = true;
					call(m, "Start", NoArgument, false);
				}
			}
			// FixedUpdate runs exactly once per frame here, unlike Unity, which runs it on a fixed
			// timestep, zero or more times per frame.
			each("FixedUpdate");
			physics();
			each("Update");
			foreach (Call c in invokes.Where(c => c.frame < frame && c.due <= Time.time).ToList()) {
				// One that an earlier call of this frame cancelled does not run.
				if (invokes.Remove(c) && !c.target.destroyed) call(c.target, c.method, NoArgument);
			}
			foreach (Routine r in routines.ToList()) {
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy || !step(r)) routines.Remove(r);
			}
			each("LateUpdate");
			Input.back = false;
			foreach (var d in destroyAt.Where(d => d.Value <= Time.time).ToList()) {
				destroyAt.Remove(d);
				destroy(d.Key);
			}
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		internal static bool step(Routine r) {
			// Only an unfinished WWW holds a coroutine back. Any other yielded value, a
			// WaitForSeconds included, resumes on the next frame, unlike Unity, which waits.
			if (r.steps.Current is WWW www && !www.isDone) return true;
			try {
				return r.steps.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				return false;
			}
		}

		static void each(string method) {
			foreach (MonoBehaviour m in scripts(true)) {
				if (m.enabled && !m.destroyed && m.gameObject.activeInHierarchy) call(m, method, NoArgument, false);
			}
		}

		static IEnumerable<MonoBehaviour> scripts(bool started) {
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Where(m => m.awoken && (!started || m.started)).ToList();
		}

		internal static GameObject root(GameObject g) {
			while (g.transform.parent != null) g = g.transform.parent.gameObject;
			return g;
		}

		internal static List<GameObject> tree(GameObject g) {
			var all = new List<GameObject> { g };
			foreach (Transform child in g.transform.children.ToList()) all.AddRange(tree(child.gameObject));
			return all;
		}

		/// <summary>Awake for each script of an active object that has not had it yet.</summary>
		internal static void wake(GameObject g, bool whole = true) {
			if (building > 0) return;
			foreach (GameObject each in whole ? tree(g) : new List<GameObject> { g }) {
				if (!each.activeInHierarchy) continue;
				foreach (MonoBehaviour m in each.components.OfType<MonoBehaviour>().ToList()) {
					if (m.awoken) continue;
					m.awoken = true;
					call(m, "Awake", NoArgument, false);
				}
			}
		}

		static void destroy(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject g) {
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				foreach (GameObject each in tree(g)) {
					kill(each);
					objects.Remove(each);
				}
			} else if (obj is Component c) {
				// Destroying a script component by itself calls no OnDestroy, unlike Unity.
				c.gameObject.components.Remove(c);
				obj.destroyed = true;
			}
		}

		static void kill(GameObject g) {
			if (g.destroyed) return;
			g.destroyed = true;
			foreach (Component c in g.components) {
				c.destroyed = true;
				if (c is MonoBehaviour m && m.awoken) call(m, "OnDestroy", NoArgument, false);
			}
		}

		// Circle triggers: a pair that starts to overlap, one of them with a Rigidbody2D, tells both.
		static void physics() {
			// Only the first CircleCollider2D on each object counts, isTrigger is not checked,
			// scale and rotation are ignored, and no OnTriggerStay2D or OnTriggerExit2D is ever
			// sent, all unlike Unity.
			var circles = objects.Where(g => g.activeInHierarchy)
				.Select(g => g.GetComponent<CircleCollider2D>()).Where(c => c != null && c.enabled).ToList();
			bool[] body = circles.Select(c => c.attachedRigidbody != null).ToArray();
			var now = new HashSet<(GameObject, GameObject)>();
			for (int i = 0; i < circles.Count; i++) {
				for (int j = i + 1; j < circles.Count; j++) {
					if (!body[i] && !body[j]) continue;
					float reach = circles[i].radius + circles[j].radius;
					Vector2 gap = (Vector2)circles[i].transform.position - (Vector2)circles[j].transform.position;
					if (gap.magnitude >= reach) continue;
					var pair = (circles[i].gameObject, circles[j].gameObject);
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					message(new[] { pair.Item1 }, "OnTriggerEnter2D", circles[j], SendMessageOptions.DontRequireReceiver);
					message(new[] { pair.Item2 }, "OnTriggerEnter2D", circles[i], SendMessageOptions.DontRequireReceiver);
				}
			}
			touching = now;
		}

		internal static MethodInfo find(Type type, string name, object arg) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (arg == NoArgument ? ps.Length == 0 : ps.Length == 1 || ps.Length == 0) return m;
				}
			}
			return null;
		}

		/// <summary>Calls a script's method by name, as the engine does; errors are logged.</summary>
		internal static object call(MonoBehaviour target, string name, object arg, bool required = true) {
			MethodInfo m = find(target.GetType(), name, arg);
			if (m == null) {
				if (required) Debug.LogError("Trying to call method " + target.GetType().Name + "." + name + " that cannot be called");
				return null;
			}
			var ps = m.GetParameters();
			if (ps.Length == 1 && !(arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) {
				Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": the argument is a " + (arg == null ? "null" : arg.GetType().Name));
				return null;
			}
			try {
				return m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void message(IList<GameObject> targets, string name, object arg, SendMessageOptions options) {
			bool received = false;
			foreach (GameObject g in targets) {
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) {
					if (find(m.GetType(), name, arg) == null) continue;
					received = true;
					call(m, name, arg);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}

	public class Transform : Component {
		private Vector3 local;
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 eulerAngles;

		public Vector3 localPosition { get { return local; } set { local = value; } }

		public Vector3 position {
			// World position is just the sum of the local offsets, unlike Unity, where a parent's
			// rotation and scale also apply.
			get { return parentTransform == null ? local : parentTransform.position + local; }
			set { local = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				setParent(value);
				position = world;
				if (value != null) Engine.wake(gameObject);
			}
		}

		internal void setParent(Transform value) {
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
		}

		internal void take(Transform old) {
			local = old.local;
			children = old.children;
			foreach (Transform child in children) child.parentTransform = this;
			parentTransform = old.parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>A child by name, inactive ones too.</summary>
		public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }

		public void Rotate(Vector3 eulers) { eulerAngles = eulerAngles + eulers; }

		public void Rotate(Vector3 axis, float angle) { eulerAngles = eulerAngles + axis * angle; }
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}
}
