// Stand-in for NGUI's UIToggle: a checkbox or radio button whose value change runs its onChange delegates.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A toggle. Before its Start, setting <see cref="value"/> only records the starting state; Start
/// applies it and runs onChange once. After that onChange runs on each real change, unless it is
/// made from inside another toggle's onChange. Toggles with the same non-zero <see cref="group"/>
/// are radio buttons: turning one on turns the others off, and one can't be turned off directly.
/// </summary>
public class UIToggle : MonoBehaviour
{
	/// <summary>The enabled toggles, searched for the members of a group.</summary>
	private static readonly List<UIToggle> _enabledToggles = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	private static UIToggle _current;

	/// <summary>The radio group, as the prefab sets it; 0 is none.</summary>
	public int group;

	/// <summary>The state the toggle starts in, as the prefab sets it (or value, set before Start).</summary>
	public bool startsActive;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool _isActive;
	private bool _hasStarted;

	public bool value
	{
		get { return _hasStarted ? _isActive : startsActive; }
		set
		{
			if (!_hasStarted)
			{
				startsActive = value;
			}
			else if (group == 0 || value)
			{
				_Set(value);
			}
		}
	}

	private void OnEnable()
	{
		_enabledToggles.Add(this);
	}

	private void OnDisable()
	{
		_enabledToggles.Remove(this);
	}

	private void Start()
	{
		_hasStarted = true;
		_isActive = !startsActive;
		_Set(startsActive);
	}

	/// <summary>A click flips the toggle (a radio button that is on stays on).</summary>
	private void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	private void _Set(bool state)
	{
		if (_isActive == state)
		{
			return;
		}
		if (state && group != 0)
		{
			foreach (UIToggle other in _enabledToggles.ToArray())
			{
				if (other != this && other.group == group)
				{
					other._Set(false);
				}
			}
		}
		_isActive = state;
		if (_current == null)
		{
			_current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				_current = null;
			}
		}
	}
}
