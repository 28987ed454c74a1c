// Stand-in for NGUI's EventDelegate: a delegate, or a target's method named by a string, kept in the lists that buttons, toggles and tweens run.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback held in an NGUI list (a button's onClick, a toggle's onChange, a tween's onFinished).
/// It is either a plain delegate or a method of a target named by a string; the named method is
/// found on the target's runtime type and its base types, private ones too, and its arguments are
/// the values of <see cref="parameters"/>.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>One argument of a named method, passed to it unchanged.</summary>
	public class Parameter
	{
		public object value;

		public Parameter() { }

		public Parameter(object val)
		{
			value = val;
		}
	}

	#region Fields
	private Callback _callback;
	private object _target;
	private string _methodName;
	private MethodInfo _method;
	private Parameter[] _parameters;
	#endregion

	public EventDelegate(Callback call)
	{
		_callback = call;
		_target = call.Target;
		_methodName = call.Method.Name;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		_target = target;
		_methodName = methodName;
	}

	/// <summary>
	/// The arguments of a named method, one per parameter it declares (empty for a plain delegate);
	/// created on first read, so the caller sets their values before the delegate runs.
	/// </summary>
	public Parameter[] parameters
	{
		get
		{
			if (_parameters == null)
			{
				MethodInfo method = _callback == null ? _FindMethod() : null;
				int count = method == null ? 0 : method.GetParameters().Length;
				_parameters = new Parameter[count];
				for (int i = 0; i < count; i++)
				{
					_parameters[i] = new Parameter();
				}
			}
			return _parameters;
		}
	}

	#region Running
	/// <summary>Runs the delegate; a named method whose target was destroyed is skipped.</summary>
	private void _Execute()
	{
		if (_callback != null)
		{
			_callback();
			return;
		}
		MonoBehaviour target = _target as MonoBehaviour;
		MethodInfo method = _FindMethod();
		if (target == null || method == null)
		{
			return;
		}
		Parameter[] args = parameters;
		object[] values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			values[i] = args[i] == null ? null : args[i].value;
		}
		method.Invoke(target, values);
	}

	/// <summary>Runs each delegate of the list in order, including those added while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
			{
				list[i]._Execute();
			}
		}
	}

	private MethodInfo _FindMethod()
	{
		if (_method == null && _target != null && !string.IsNullOrEmpty(_methodName))
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (System.Type type = _target.GetType(); type != null && _method == null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(flags))
				{
					if (method.Name == _methodName)
					{
						_method = method;
						break;
					}
				}
			}
			if (_method == null)
			{
				Debug.LogError("EventDelegate: no method " + _methodName + " on " + _target.GetType().Name);
			}
		}
		return _method;
	}
	#endregion

	#region Lists
	/// <summary>
	/// Adds a delegate for the callback unless one for the same target and method is in the list
	/// already, and returns the one in the list.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate existing = _Find(list, callback.Target, callback.Method.Name);
		if (existing != null)
		{
			return existing;
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>Adds the delegate unless one for the same target and method is in the list already.</summary>
	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (_Find(list, ev._target, ev._methodName) == null)
		{
			list.Add(ev);
		}
	}

	private static EventDelegate _Find(List<EventDelegate> list, object target, string methodName)
	{
		foreach (EventDelegate ed in list)
		{
			if (ed != null && ReferenceEquals(ed._target, target) && ed._methodName == methodName)
			{
				return ed;
			}
		}
		return null;
	}
	#endregion
}
