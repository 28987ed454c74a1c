// Stand-in for Unity's messaging by name, its serializer (which fields a scene or prefab fills, and what Instantiate copies) and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Messages found by name as Unity finds them: private ones too, the most derived declaration wins.</summary>
	internal static class Messages
	{
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> _cache = new Dictionary<Tuple<Type, string>, MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The method of this name taking no argument (or, with oneArgument, at most one).</summary>
		internal static MethodInfo Find(Type type, string name, bool oneArgument = false)
		{
			Tuple<Type, string> key = Tuple.Create(type, oneArgument ? name + "/1" : name);
			MethodInfo found;
			if (_cache.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(Flags))
					if (m.Name == name && m.GetParameters().Length <= (oneArgument ? 1 : 0) && !m.IsGenericMethodDefinition) { found = m; break; }
			_cache[key] = found;
			return found;
		}

		/// <summary>Calls the message on one script; an exception is logged, as Unity logs it, and the frame goes on.</summary>
		internal static object Call(MonoBehaviour target, string name, object value, bool hasValue)
		{
			MethodInfo m = Find(target.GetType(), name, hasValue);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { hasValue ? value : null };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b._destroyed) Call(b, name, value, hasValue);
			}
		}
	}

	/// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
	internal static class Serialized
	{
		static readonly object Skip = new object();
		static int _depth;

		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						yield return f;
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>
		/// What a scene would have put in a field left null: a blank placeholder for a UnityEngine.Object (a prefab, outside the
		/// scene, for a GameObject or a component), and, as Unity's serializer does, "" for a string, an empty list or array,
		/// a new [Serializable] object (its fields filled the same way). Prefabs that hold prefabs stop after a few levels.
		/// </summary>
		internal static void FillBlanks(object target)
		{
			if (_depth > 3) return;
			_depth++;
			try
			{
				foreach (FieldInfo f in Fields(target.GetType()))
				{
					object v = f.GetValue(target);
					if (v == null || (v is Object && (Object)v == null))
					{
						v = Blank(f.FieldType, f.Name);
						if (v != null) f.SetValue(target, v);
					}
				}
			}
			finally { _depth--; }
		}

		static object Blank(Type t, string name)
		{
			if (t == typeof(GameObject)) return Instances.Prefab(name);
			if (t == typeof(Transform)) return Instances.Prefab(name)._transform;
			if (typeof(Component).IsAssignableFrom(t)) return t.IsAbstract ? null : Instances.Prefab(name).AddComponent(t);
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) return null;
				Object o = (Object)Activator.CreateInstance(t);
				o.name = name;
				return o;
			}
			if (t == typeof(string)) return "";
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!IsSerializableClass(t)) return null;
			object made = Activator.CreateInstance(t);
			FillBlanks(made);
			return made;
		}

		/// <summary>Copies the serialized fields of from into to; references into the cloned hierarchy point at the clones.</summary>
		internal static void Copy(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object v = CopyValue(f.GetValue(from), f.FieldType, map, depth);
				if (v != Skip) f.SetValue(to, v);
			}
		}

		static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			if (t.IsValueType || v is string) return v;
			if (depth > 7) return null;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) return Skip;
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), copy.GetType().GetElementType(), map, depth + 1), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object e in (IList)v)
				{
					object c = CopyValue(e, et, map, depth + 1);
					if (c != Skip) list.Add(c);
				}
				return list;
			}
			if (!IsSerializableClass(vt)) return Skip;
			object made = Activator.CreateInstance(vt);
			Copy(v, made, map, depth + 1);
			return made;
		}
	}

	/// <summary>Instantiate and the blank prefabs that stand for the game's prefabs.</summary>
	internal static class Instances
	{
		/// <summary>A blank prefab: a placeholder object outside the scene, whose scripts run only in its clones.</summary>
		internal static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name, null, true);
			EngineHost.RemoveRoot(go);
			go._asset = true;
			return go;
		}

		/// <summary>
		/// Clones an object with its children and components (their serialized fields; references inside the clone point at the
		/// clone) as a new root of the active scene; Awake/OnEnable run when it is active. A component's clone is the matching
		/// component of its cloned GameObject.
		/// </summary>
		internal static Object Instantiate(Object original, Vector3? position)
		{
			GameObject go = original as GameObject ?? (original is Component ? ((Component)original)._go : null);
			if (go == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(go, null, map, pairs);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs)
				Serialized.Copy(p.Key, p.Value, map, 0);
			clone._transform._localPosition = position ?? go._transform._localPosition;
			foreach (KeyValuePair<Component, Component> p in pairs)
				EngineHost.Attach(p.Value);
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneTree(GameObject from, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject to = new GameObject(from.name, parent, from._placeholder);
			to._active = from._active;
			to.layer = from.layer;
			to.tag = from.tag;
			map[from] = to;
			map[from._transform] = to._transform;
			to._transform._localPosition = from._transform._localPosition;
			to._transform._localScale = from._transform._localScale;
			to._transform._localEulerAngles = from._transform._localEulerAngles;
			foreach (Component c in from._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._go = to;
				to._components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in from._transform._children)
				CloneTree(child._go, to._transform, map, pairs);
			return to;
		}
	}
}
