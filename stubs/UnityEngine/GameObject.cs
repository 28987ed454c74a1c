// Stand-in for UnityEngine.GameObject: components, activity, lookup by name, messages by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal readonly Transform _transform;
		internal bool _active = true;
		/// <summary>A scene or prefab object: Find and GetComponent make what is asked for and missing.</summary>
		internal bool _placeholder;
		/// <summary>A prefab asset outside the scene (set on its root): its scripts don't run.</summary>
		internal bool _asset;
		/// <summary>The scene a root object belongs to.</summary>
		internal string _scene;

		public GameObject(string name) : this(name, null, EngineHost._building != null) { }

		internal GameObject(string name, Transform parent, bool placeholder)
		{
			this.name = name;
			_placeholder = placeholder;
			_transform = new Transform();
			_transform._go = this;
			_components.Add(_transform);
			if (parent != null)
			{
				_transform._parent = parent;
				parent._children.Add(_transform);
			}
			else
				EngineHost.AddRoot(this, null);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return _active; } }

		internal bool activeInHierarchy
		{
			get
			{
				Transform t = _transform;
				for (; t._parent != null; t = t._parent)
					if (!t._go._active) return false;
				return t._go._active && !t._go._asset && !_destroyed;
			}
		}

		/// <summary>Runs OnEnable/OnDisable (and a first Awake) on the scripts below whose state changes.</summary>
		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			EngineHost.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the component (and those its [RequireComponent] names); on a placeholder, fills its null serialized fields with blanks; Awake/OnEnable run at once when active.</summary>
		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (Find(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_components.Add(c);
			if (_placeholder)
				Serialized.FillBlanks(c);
			EngineHost.Attach(c);
			return c;
		}

		internal Component Find(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>
		/// The first component of type T (derived types too); on a placeholder, one is added when missing and T can be made.
		/// It stands for a component the scene held from its load, so it has woken, even on an object or under a parent that
		/// has been deactivated since (EngineHost.WakeOnDemand).
		/// </summary>
		public T GetComponent<T>()
		{
			Component c = Find(typeof(T));
			if (c == null && _placeholder && !_destroyed && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
				EngineHost.WakeOnDemand(c = AddComponent(typeof(T)));
			return c == null ? default(T) : (T)(object)c;
		}

		/// <summary>Calls the method of this name (private too; with value when it takes one argument) on every script of an active object.</summary>
		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true); }

		/// <summary>
		/// The active object at the path ("/Name" for a root, "a/b" for a path, a bare name anywhere). When none is there,
		/// a blank placeholder is made at that path in the active scene (the scene would have held it).
		/// </summary>
		public static GameObject Find(string name)
		{
			string path = name.StartsWith("/") ? name.Substring(1) : name;
			string first = path.Split('/')[0], rest = path.Length > first.Length ? path.Substring(first.Length + 1) : null;
			foreach (GameObject root in EngineHost.Roots())
			{
				if (!root.activeInHierarchy) continue;
				if (root.name == first)
				{
					Transform t = rest == null ? root._transform : root._transform.FindExisting(rest);
					if (t != null && t._go.activeInHierarchy) return t._go;
				}
				if (!name.StartsWith("/") && rest == null)
				{
					GameObject found = FindBelow(root._transform, name);
					if (found != null) return found;
				}
			}
			GameObject made = new GameObject(first, null, true);
			return rest == null ? made : made._transform.Find(rest)._go;
		}

		static GameObject FindBelow(Transform t, string name)
		{
			foreach (Transform c in t._children)
			{
				if (!c._go._active) continue;
				if (c._go.name == name) return c._go;
				GameObject found = FindBelow(c, name);
				if (found != null) return found;
			}
			return null;
		}
	}
}
