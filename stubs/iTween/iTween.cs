// Stand-in for iTween: tweens a value or an object's position over game time, sending its callbacks by name.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each tween is an iTween component on the tweened object. It waits "delay" seconds of game time
/// (Time.deltaTime, so it halts while Time.timeScale is 0), then runs for "time" seconds, eased by
/// "easetype" (linear unless "easeOutCirc" or "easeOutQuint"). ValueTo sends "onupdate" with the
/// value each frame; MoveBy moves the object by "x", "y", "z" along its own axes. At the end
/// "oncomplete" is sent. The callbacks go by name through
/// SendMessage to "onupdatetarget" or "oncompletetarget", by default the tweened object.
/// </summary>
public class iTween : MonoBehaviour
{
	#region Fields
	/// <summary>The tweens not yet ended, searched by Stop.</summary>
	private static readonly List<iTween> _running = new List<iTween>();

	private Hashtable _args;
	private bool _isValue;
	private float _from;
	private float _to;
	private Vector3 _move;
	private Vector3 _moved;
	private float _time;
	private float _delay;
	private string _easeType;
	private float _elapsed;
	private bool _stopped;
	#endregion

	/// <summary>The arguments as a table, from alternating names and values.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	/// <summary>Tweens a float from "from" to "to", sending each value to "onupdate".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = _Launch(target, args);
		tween._isValue = true;
		tween._from = _Float(args, "from", 0f);
		tween._to = _Float(args, "to", 0f);
	}

	/// <summary>Moves the object by "x", "y" and "z" along its own axes.</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween tween = _Launch(target, args);
		tween._move = new Vector3(_Float(args, "x", 0f), _Float(args, "y", 0f), _Float(args, "z", 0f));
	}

	/// <summary>Stops every tween on the object; none of their callbacks is sent again.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in _running.ToArray())
		{
			if (tween.gameObject == target)
			{
				tween._End();
			}
		}
	}

	#region Running
	private static iTween _Launch(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		_running.Add(tween);
		tween._args = args;
		tween._time = _Float(args, "time", 1f);
		tween._delay = _Float(args, "delay", 0f);
		tween._easeType = args["easetype"] as string;
		return tween;
	}

	private static float _Float(Hashtable args, string key, float fallback)
	{
		return args.Contains(key) ? System.Convert.ToSingle(args[key]) : fallback;
	}

	private void Update()
	{
		if (_stopped)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		if (_elapsed < _delay)
		{
			return;
		}
		float t = _time > 0f ? Mathf.Clamp01((_elapsed - _delay) / _time) : 1f;
		float eased = _Ease(t);
		if (_isValue)
		{
			_Send("onupdate", _from + (_to - _from) * eased, true);
		}
		else
		{
			Vector3 step = _move * eased - _moved;
			transform.Translate(step);
			_moved += step;
		}
		if (t >= 1f)
		{
			_End();
			_Send("oncomplete", null, false);
		}
	}

	private void _End()
	{
		_stopped = true;
		_running.Remove(this);
		Destroy(this);
	}

	private void OnDestroy()
	{
		_running.Remove(this);
	}

	private float _Ease(float t)
	{
		switch (_easeType)
		{
			case "easeOutCirc":
				return (float)System.Math.Sqrt(1f - (t - 1f) * (t - 1f));
			case "easeOutQuint":
				return 1f - Mathf.Pow(1f - t, 5f);
			default:
				return t;
		}
	}

	private void _Send(string callback, object value, bool hasValue)
	{
		string method = _args[callback] as string;
		if (string.IsNullOrEmpty(method))
		{
			return;
		}
		GameObject receiver = _args[callback + "target"] as GameObject;
		if (receiver == null)
		{
			receiver = gameObject;
		}
		if (hasValue)
		{
			receiver.SendMessage(method, value);
		}
		else
		{
			receiver.SendMessage(method);
		}
	}
	#endregion
}
