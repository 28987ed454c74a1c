// Stand-in for UnityEngine.Object, Component, Behaviour and MonoBehaviour: names, Unity's null after Destroy, the messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool _destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? c._go.name : _name; }
			set { Component c = this as Component; if (c != null) c._go.name = value; else _name = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o._destroyed; }

		/// <summary>As in Unity, a destroyed object is equal to null.</summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Destroys the object at the end of the frame (a GameObject with its children and components).</summary>
		public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj, 0f); }
		/// <summary>Destroys the object after t seconds of game time (a component alone, its GameObject stays).</summary>
		public static void Destroy(Object obj, float t) { EngineHost.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { EngineHost.DontDestroyOnLoad(target); }

		public static Object Instantiate(Object original) { return Instances.Instantiate(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instances.Instantiate(original, position); }

		/// <summary>The first component of type T on an active object of the loaded scenes; null when there is none.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject root in EngineHost.Roots().ToArray())
			{
				Component found = EngineHost.FindActive(root._transform, typeof(T));
				if (found != null) return (T)(Object)found;
			}
			return null;
		}

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	public class Component : Object
	{
		internal GameObject _go;
		public GameObject gameObject { get { return _go; } }
		public Transform transform { get { return _go._transform; } }
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public void SendMessage(string methodName) { _go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool _enabled = true;

		/// <summary>Setting it runs OnEnable/OnDisable on an active object.</summary>
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; MonoBehaviour b = this as MonoBehaviour; if (b != null) EngineHost.Refresh(b); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _onEnabled, _started;

		public static void print(object message) { Debug.Log(message); }

		/// <summary>Runs the routine to its first yield at once, then on by the frame loop; null (and an error logged) when the object is inactive.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }

		/// <summary>Starts the IEnumerator method of this name (private too, the most derived one).</summary>
		public Coroutine StartCoroutine(string methodName) { return EngineHost.StartCoroutine(this, Messages.Call(this, methodName, null, false) as IEnumerator); }

		/// <summary>Stops the coroutines started with this very enumerator; a fresh one stops nothing.</summary>
		public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine._done = true; }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }
	}
}
