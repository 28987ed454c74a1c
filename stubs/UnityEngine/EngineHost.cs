// Stand-in for the Unity player loop: the host-facing API of the engine stand-in, and the frame loop, lifecycle, coroutines, destruction and scene loading behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The host's handle on the engine stand-in: what the player (stubs/Player) and the tests call.
	/// - Reset(dataPath, persistentDataPath): forgets every object, scene, coroutine, the scene table, the time and a quit
	///   request (as a fresh start of the player); sets Application.dataPath and persistentDataPath (made if missing) and
	///   reads PlayerPrefs back from the latter.
	/// - RegisterScene(name, build): the scene table. build() makes the scene's root objects with new GameObject and
	///   AddComponent (they are scene objects: placeholders, see GameObject.Find); as when Unity loads a scene, their Awake
	///   and OnEnable run once build() has returned, then sceneLoaded fires, and Start comes before their first Update.
	/// - LoadFirstScene(name): loads a registered scene at once (Single).
	/// - Step(frames): runs frames of 1/60 s game time each (times Time.timeScale); false once Application.Quit was called.
	/// - Run(maxFrames): steps until Application.Quit or maxFrames frames, then saves PlayerPrefs, as at quit.
	/// - Frame, QuitRequested, LoadedScenes; Errors: the errors and exceptions logged since Reset.
	/// - ResourcesFolder: where Resources.Load reads the game's files (Resources/ beside the build; Reset sets it back), so a
	///   test can point it at a copy of its own.
	/// - MousePosition: where the pointer is, in screen pixels (Input.mousePosition); Reset puts it back in the corner.
	/// - Prefab(name): a blank prefab (a placeholder outside the scene, as the engine puts in a null field) for a scene's
	///   value the engine can't fill itself, such as a list's elements.
	/// - AsyncLoadFrames: the frames a LoadSceneAsync takes (Unity's take as long as the scene loads; a fixed count keeps
	///   runs repeatable and lets the loading screen show).
	/// How other stand-ins plug in:
	/// - GameObject.SendMessage/Component.SendMessage(name[, value]) call a method by name on every script of an active
	///   object (private ones too, the most derived declaration; value passed when it takes one argument): NGUI's clicks,
	///   iTween's callbacks.
	/// - A coroutine that yields an IEnumerator runs it as a nested routine and goes on when it ends. A CustomYieldInstruction
	///   is one: its MoveNext asks keepWaiting once a frame, so a WWW (a CustomYieldInstruction whose keepWaiting is
	///   !isDone) is waited on by `yield return www`.
	/// - A stand-in's MonoBehaviour gets Awake/Start/Update/... like the game's; Instantiate copies its public and
	///   [SerializeField] fields, so state that must survive cloning lives in such fields.
	/// </summary>
	public static class EngineHost
	{
		const float FrameSeconds = 1f / 60f;
		public static int AsyncLoadFrames = 60;
		public static int Frame { get; private set; }
		public static bool QuitRequested { get { return _quit; } }
		public static IList<string> LoadedScenes { get { return _loadedScenes.AsReadOnly(); } }
		public static readonly List<string> Errors = new List<string>();
		public static string ResourcesFolder;
		public static Vector3 MousePosition;

		internal const string DontDestroyScene = "DontDestroyOnLoad";
		internal static string _building, _activeScene;
		internal static bool _quit;
		internal static double _time;
		static readonly Dictionary<string, Action> _sceneTable = new Dictionary<string, Action>();
		static readonly List<string> _loadedScenes = new List<string>();
		static readonly List<GameObject> _roots = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> _cameras = new List<Camera>();
		static readonly List<BoxCollider> _colliders = new List<BoxCollider>();
		static HashSet<Tuple<BoxCollider, BoxCollider>> _touching = new HashSet<Tuple<BoxCollider, BoxCollider>>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> _destroys = new List<KeyValuePair<Object, double>>();
		static readonly List<SceneRequest> _requests = new List<SceneRequest>();
		static List<MonoBehaviour> _deferred = new List<MonoBehaviour>();

		class SceneRequest { public string name; public int frame; }

		#region Host API
		public static void Reset(string dataPath, string persistentDataPath)
		{
			foreach (GameObject root in _roots.ToArray()) DestroyNow(root);
			_sceneTable.Clear(); _loadedScenes.Clear(); _roots.Clear(); _behaviours.Clear(); _cameras.Clear(); _colliders.Clear(); _touching.Clear();
			_coroutines.Clear(); _destroys.Clear(); _requests.Clear(); _deferred.Clear(); Errors.Clear();
			_building = null; _activeScene = null; _quit = false; _time = 0; Frame = 0; MousePosition = Vector3.zero;
			Time.Reset();
			Screen.SetResolution(1280, 720, false, 0);
			Random._rng = new System.Random(0);
			Resources._cache.Clear();
			ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
			SceneManager.ClearHandlers();
			Directory.CreateDirectory(dataPath);
			Directory.CreateDirectory(persistentDataPath);
			Application._dataPath = dataPath;
			Application._persistentDataPath = persistentDataPath;
			PlayerPrefs.Load();
		}

		public static void RegisterScene(string name, Action build) { _sceneTable[name] = build; }
		public static void LoadFirstScene(string name) { LoadNow(name); }
		public static GameObject Prefab(string name) { return Instances.Prefab(name); }

		public static bool Step(int frames = 1)
		{
			for (int i = 0; i < frames && !_quit; i++) RunFrame();
			return !_quit;
		}

		public static void Run(int maxFrames)
		{
			while (Frame < maxFrames && Step()) { }
			PlayerPrefs.Save();
		}
		#endregion

		#region The frame
		static void RunFrame()
		{
			Frame++;
			Time._deltaTime = FrameSeconds * Time.timeScale;
			_time += Time._deltaTime;
			foreach (SceneRequest r in _requests.ToArray())
			{
				if (r.frame >= Frame) continue;
				_requests.Remove(r);
				LoadNow(r.name);
			}
			_behaviours.RemoveAll(b => b._destroyed);
			MonoBehaviour[] all = _behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (!b._started && b._onEnabled && !b._destroyed) { b._started = true; Messages.Call(b, "Start", null, false); }
			if (Time.timeScale > 0f) Each(all, "FixedUpdate");
			RunTriggers();
			Each(all, "Update");
			RunCoroutines(false);
			Each(all, "LateUpdate");
			RunCoroutines(true);
			foreach (KeyValuePair<Object, double> d in _destroys.ToArray())
				if (d.Value <= _time) { _destroys.Remove(d); DestroyNow(d.Key); }
		}

		/// <summary>
		/// Triggers, as Unity's physics step reports them before Update: an enabled box collider marked isTrigger and another
		/// on an active object, their boxes overlapping, send OnTriggerEnter the frame they meet, OnTriggerStay each frame after
		/// and OnTriggerExit when they part, to the scripts of both objects, each given the other's collider. (Unity also asks
		/// for a rigidbody on one of the two; the scenes' moving colliders are taken to have one.)
		/// </summary>
		static void RunTriggers()
		{
			_colliders.RemoveAll(c => c._destroyed);
			List<BoxCollider> live = _colliders.FindAll(c => c.enabled && c._go.activeInHierarchy);
			HashSet<Tuple<BoxCollider, BoxCollider>> now = new HashSet<Tuple<BoxCollider, BoxCollider>>();
			for (int i = 0; i < live.Count; i++)
				if (live[i].isTrigger)
					for (int j = 0; j < live.Count; j++)
						if (j != i && !(live[j].isTrigger && j < i) && live[i]._go != live[j]._go && Overlap(live[i], live[j]))
							now.Add(Tuple.Create(live[Math.Min(i, j)], live[Math.Max(i, j)]));
			foreach (Tuple<BoxCollider, BoxCollider> p in _touching)
				if (!now.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2)) SendTrigger(p, "OnTriggerExit");
			HashSet<Tuple<BoxCollider, BoxCollider>> before = _touching;
			_touching = now;
			foreach (Tuple<BoxCollider, BoxCollider> p in now)
				SendTrigger(p, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
		}

		static void SendTrigger(Tuple<BoxCollider, BoxCollider> p, string message)
		{
			Messages.Send(p.Item1._go, message, p.Item2, true);
			Messages.Send(p.Item2._go, message, p.Item1, true);
		}

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 a0 = a.transform.TransformPoint(a.center - a.size * 0.5f), a1 = a.transform.TransformPoint(a.center + a.size * 0.5f);
			Vector3 b0 = b.transform.TransformPoint(b.center - b.size * 0.5f), b1 = b.transform.TransformPoint(b.center + b.size * 0.5f);
			return Meet(a0.x, a1.x, b0.x, b1.x) && Meet(a0.y, a1.y, b0.y, b1.y) && Meet(a0.z, a1.z, b0.z, b1.z);
		}

		/// <summary>Whether two spans (ends in either order) overlap.</summary>
		static bool Meet(float a0, float a1, float b0, float b1)
		{
			return Math.Max(a0, a1) > Math.Min(b0, b1) && Math.Max(b0, b1) > Math.Min(a0, a1);
		}

		static void Each(MonoBehaviour[] all, string message)
		{
			foreach (MonoBehaviour b in all)
				if (b._started && b._onEnabled && !b._destroyed && Messages.Find(b.GetType(), message) != null)
					Messages.Call(b, message, null, false);
		}
		#endregion

		#region Objects and the lifecycle
		internal static void AddRoot(GameObject go, string scene)
		{
			go._scene = scene ?? _building ?? _activeScene;
			_roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) { _roots.Remove(go); }
		internal static List<GameObject> Roots() { return _roots; }

		internal static string SceneOf(GameObject go)
		{
			Transform t = go._transform;
			while (t._parent != null) t = t._parent;
			return t._go._scene;
		}

		/// <summary>A new component: scripts are registered and get Awake/OnEnable (after the build, while a scene is built).</summary>
		internal static void Attach(Component c)
		{
			if (c is Camera) _cameras.Add((Camera)c);
			if (c is BoxCollider) _colliders.Add((BoxCollider)c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			_behaviours.Add(b);
			if (_building != null) _deferred.Add(b);
			else Refresh(b);
		}

		/// <summary>Brings a script's messages in line with its object's activity and its enabled flag.</summary>
		internal static void Refresh(MonoBehaviour b)
		{
			if (b._destroyed || (_building != null && _deferred.Contains(b))) return;
			if (!b._go.activeInHierarchy)
			{
				if (b._onEnabled) { b._onEnabled = false; Messages.Call(b, "OnDisable", null, false); }
				StopCoroutines(b, null);
				return;
			}
			if (!b._awoken)
			{
				b._awoken = true;
				Messages.Call(b, "Awake", null, false);
				if (b._destroyed || !b._go.activeInHierarchy) return;
			}
			if (b.enabled && !b._onEnabled) { b._onEnabled = true; Messages.Call(b, "OnEnable", null, false); }
			else if (!b.enabled && b._onEnabled) { b._onEnabled = false; Messages.Call(b, "OnDisable", null, false); }
		}

		/// <summary>
		/// A script added on demand to a placeholder stands for one the scene held from its load: when its object or a parent
		/// is inactive (deactivated since: placeholders are made active), it has already woken (Awake ran, OnEnable waits for
		/// the object to show). Scripts of a prefab asset stay asleep.
		/// </summary>
		internal static void WakeOnDemand(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b._awoken || b._destroyed || _deferred.Contains(b)) return;
			for (Transform t = b._go._transform; t != null; t = t._parent)
				if (t._go._asset) return;
			b._awoken = true;
			Messages.Call(b, "Awake", null, false);
		}

		internal static void RefreshTree(GameObject go)
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			Collect(go._transform, found);
			foreach (MonoBehaviour b in found) Refresh(b);
		}

		static void Collect(Transform t, List<MonoBehaviour> found)
		{
			foreach (Component c in t._go._components)
				if (c is MonoBehaviour) found.Add((MonoBehaviour)c);
			foreach (Transform child in t._children) Collect(child, found);
		}

		internal static Component FindActive(Transform t, Type type)
		{
			if (!t._go.activeInHierarchy) return null;
			Component c = t._go.Find(type);
			foreach (Transform child in t._children)
				c = c ?? FindActive(child, type);
			return c;
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if ((object)obj != null) _destroys.Add(new KeyValuePair<Object, double>(obj, delay <= 0f ? double.MinValue : _time + delay));
		}

		/// <summary>Destroys at once: OnDisable, then OnDestroy (for scripts that woke), then the objects compare equal to null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj._destroyed) return;
			GameObject go = obj as GameObject;
			if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (go != null)
			{
				List<MonoBehaviour> found = new List<MonoBehaviour>();
				Collect(go._transform, found);
				foreach (MonoBehaviour b in found)
					if (b._onEnabled && !b._destroyed) { b._onEnabled = false; Messages.Call(b, "OnDisable", null, false); }
				foreach (MonoBehaviour b in found)
				{
					StopCoroutines(b, null);
					if (b._awoken && !b._destroyed) Messages.Call(b, "OnDestroy", null, false);
				}
				if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
				else _roots.Remove(go);
				MarkDestroyed(go._transform);
			}
			else if (obj is Component)
			{
				MonoBehaviour b = obj as MonoBehaviour;
				if (b != null && b._onEnabled) { b._onEnabled = false; Messages.Call(b, "OnDisable", null, false); }
				if (b != null) StopCoroutines(b, null);
				if (b != null && b._awoken) Messages.Call(b, "OnDestroy", null, false);
				((Component)obj)._go._components.Remove((Component)obj);
				obj._destroyed = true;
				if (obj is Camera) _cameras.Remove((Camera)obj);
			}
			else
				obj._destroyed = true;
		}

		static void MarkDestroyed(Transform t)
		{
			foreach (Component c in t._go._components)
			{
				c._destroyed = true;
				if (c is Camera) _cameras.Remove((Camera)c);
			}
			t._go._destroyed = true;
			foreach (Transform child in t._children) MarkDestroyed(child);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target)._go : null);
			if (go == null) return;
			if (go._transform._parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			else go._scene = DontDestroyScene;
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner._go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			Advance(c);
			if (!c._done) _coroutines.Add(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in _coroutines)
				if (c._owner == owner && (routine == null || c._root == routine)) c._done = true;
			_coroutines.RemoveAll(c => c._done);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in _coroutines.ToArray())
				if (!c._done && Ready(c, endOfFrame)) Advance(c);
			_coroutines.RemoveAll(c => c._done);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c._wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (c._wait is WaitForSeconds) return _time >= c._until;
			if (c._wait is Coroutine) return ((Coroutine)c._wait)._done;
			return Frame > c._frame;
		}

		/// <summary>Runs the routine to its next yield; a yielded IEnumerator runs nested (at once) until it ends.</summary>
		static void Advance(Coroutine c)
		{
			while (c._stack.Count > 0)
			{
				IEnumerator top = c._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); break; }
				if (!more) { c._stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { c._stack.Push((IEnumerator)y); continue; }
				c._wait = y;
				c._frame = Frame;
				if (y is WaitForSeconds) c._until = _time + ((WaitForSeconds)y)._seconds;
				return;
			}
			c._done = true;
		}
		#endregion

		#region Scenes
		/// <summary>Done at the start of the first frame after `frames` more frames have run (0: the next frame).</summary>
		internal static void RequestScene(string name, int frames)
		{
			_requests.Add(new SceneRequest { name = name, frame = Frame + frames });
		}

		/// <summary>Loads the scene in place of the one loaded (Single: the roots not kept by DontDestroyOnLoad are destroyed).</summary>
		static void LoadNow(string name)
		{
			Action build;
			if (!_sceneTable.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject root in _roots.ToArray())
				if (root._scene != DontDestroyScene) DestroyNow(root);
			_loadedScenes.Clear();
			_activeScene = name;
			_loadedScenes.Add(name);
			_building = name;
			try { build(); }
			finally { _building = null; }
			List<MonoBehaviour> deferred = _deferred;
			_deferred = new List<MonoBehaviour>();
			foreach (MonoBehaviour b in deferred) Refresh(b);
			SceneManager.RaiseLoaded();
		}
		#endregion
	}
}
