// Stand-in for UnityEngine.Transform: parent and children, Find by path, sibling index, local and world position (plain 2D arithmetic: scale, no rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition, _localScale = Vector3.one, _localEulerAngles;

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { get { return _localEulerAngles; } set { _localEulerAngles = value; } }
		public Vector3 eulerAngles
		{
			get { return _parent == null ? _localEulerAngles : _parent.eulerAngles + _localEulerAngles; }
			set { _localEulerAngles = _parent == null ? value : value - _parent.eulerAngles; }
		}

		Vector3 LossyScale { get { return _parent == null ? _localScale : Scale(_parent.LossyScale, _localScale); } }
		static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		static Vector3 Unscale(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }

		/// <summary>World position: the parent's position plus the local position scaled by the parents' scales.</summary>
		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 position) { return this.position + Scale(LossyScale, position); }
		public Vector3 InverseTransformPoint(Vector3 position) { return Unscale(position - this.position, LossyScale); }
		public void Translate(Vector3 translation) { position = position + translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Translate(Vector3 translation, Space relativeTo) { Translate(translation); }
		public void Rotate(Vector3 eulerAngles) { _localEulerAngles = _localEulerAngles + eulerAngles; }

		/// <summary>Setting it keeps the world position and scale.</summary>
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent) return;
			Vector3 world = position, scale = LossyScale;
			string scene = EngineHost.SceneOf(_go);
			if (_parent != null) _parent._children.Remove(this);
			else EngineHost.RemoveRoot(_go);
			_parent = parent;
			if (parent != null) parent._children.Add(this);
			else EngineHost.AddRoot(_go, scene);
			if (worldPositionStays)
			{
				_localScale = parent == null ? scale : Unscale(scale, parent.LossyScale);
				position = world;
			}
			EngineHost.RefreshTree(_go);
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public int GetSiblingIndex() { return _parent == null ? EngineHost.Roots().IndexOf(_go) : _parent._children.IndexOf(this); }

		/// <summary>Walks the direct children (as they were when the walk began).</summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		/// <summary>
		/// The child at the path ("a/b": names of children, exactly); null when none is there, but on a scene or
		/// prefab object (a placeholder) a blank placeholder is made at that path.
		/// </summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = t.Child(part);
				if (next == null)
				{
					if (!t._go._placeholder) return null;
					next = new GameObject(part, t, true)._transform;
				}
				t = next;
			}
			return t;
		}

		internal Transform FindExisting(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
				if ((t = t.Child(part)) == null) return null;
			return t;
		}

		Transform Child(string name)
		{
			foreach (Transform c in _children)
				if (c._go.name == name) return c;
			return null;
		}
	}
}
