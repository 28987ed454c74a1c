/*
 * Persistent 2D overlay that sizes a darkening backdrop to the screen, spawns floating animated
 * text, forwards fade transitions to its TransitionController and instantiates particle effects
 * from Resources. Each animated text object stays in a list from its creation until its destroy
 * callback removes and destroys it. Awake finds the child objects that Start and the public
 * methods rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gui2DCamera : MonoBehaviour
{
	public GameObject AnimatedTextObject;

	private tk2dSlicedSprite _darkest;
	private TransitionController _transition;
	private List<ButtonAnimatedText> _animatedText;

	/// <summary>
	/// The backdrop is oversized to 120% of the screen width and 110% of its height; at 1920x1080
	/// that is 2304x1188.
	/// </summary>
	private Vector2 _defaultFill = new Vector2(Screen.width * 1.2f, Screen.height * 1.1f);

	//----------------------------------------------------
	// Unity Functions
	//----------------------------------------------------
	void Awake()
	{
		// Kept across scene loads, so the backdrop, the transition and any running text survive a
		// scene change.
		DontDestroyOnLoad(transform.gameObject);

		_darkest = transform.Find("DarkestPrefab").GetComponent<tk2dSlicedSprite>();
		_darkest.dimensions = _defaultFill;

		_transition = transform.Find("Transition").GetComponent<TransitionController>();

		_animatedText = new List<ButtonAnimatedText>();
	}

	void Start()
	{
		_transition.ZeroAlpha();
	}

	void Update()
	{
		// Resizes the backdrop only when the screen size differs from the stored fill, for example
		// after the window is resized.
		if (_defaultFill.x != Screen.width * 1.2f || _defaultFill.y != Screen.height * 1.1f)
		{
			_defaultFill = new Vector2(Screen.width * 1.2f, Screen.height * 1.1f);
			_darkest.dimensions = _defaultFill;
		}
	}

	//----------------------------------------------------
	// System Functions
	//----------------------------------------------------
	public void ShowContestText()
	{
		if (GuiGlobals.Instance.GetMode() != Constants.MenuButton.Contest)
		{
			return;
		}
	}

	public void CreateNewText(string msg, Vector3 worldPos, float time, bool showShadow)
	{
		// No floating text is created while the menu mode is Contest.
		if (GuiGlobals.Instance.GetMode() == Constants.MenuButton.Contest)
		{
			return;
		}

		GameObject newGO = NGUITools.AddChild(gameObject, AnimatedTextObject);
		ButtonAnimatedText script = newGO.GetComponent<ButtonAnimatedText>();

		if (showShadow == false)
		{
			script.HideBG();
		}


		script.transform.position = worldPos;
		// Passes _OnDestroyText as the callback that takes the entry out of _animatedText and
		// destroys its object.
		script.Show(msg, _OnDestroyText, time, ButtonAnimatedText.AnimationStyle.DownToUp);

		_animatedText.Add(script);
	}

	protected void _OnDestroyText(ButtonAnimatedText script)
	{
		_animatedText.Remove(script);

		// Under Unity's overloaded equality, an object that is already destroyed compares equal to
		// null, so this case logs a message instead of destroying it a second time.
		if (script.gameObject == null)
		{
			HelperGlobals.Instance.SendMessage("Trying to destroy a message that is null _OnDestroyText()", Constants.DebugType.Message);
		}
		else
		{
			Destroy(script.gameObject);
		}

		_animatedText.TrimExcess();
	}

	public void ShowBlack()
	{
		_transition.ShowBlack();
	}


	public void ZeroAlpha()
	{
		_transition.ZeroAlpha();
	}

	public void DoFadeTransition(VoidCallback cb)
	{
		_transition.DoFadeTransition(cb);
	}

	public void DoFadeTransitionGameOver(VoidCallback cb)
	{
		_transition.DoFadeTransitionGameOver(cb);
	}

	public void DoFadeTransitionGameOver2(VoidCallback cb)
	{
		_transition.DoFadeTransitionGameOver2(cb);
	}

	public void DoFadeTransition2(VoidCallback cb)
	{
		_transition.DoFadeTransition2(cb);
	}

	public void DoFadeTransition3(VoidCallback cb)
	{
		_transition.DoFadeTransition3(cb);
	}

	public void PlayParticleEffectOnce(Constants.ParticleEffect effect, Vector3 worldPos)
	{
		string resource = DataGlobals.Instance.GetParticleEffectStringId(effect);
		// An effect with no resource id is skipped; the looping variant returns null in that case,
		// so its callers must check the result.
		if (resource == null) { return; }

		GameObject go = ((Object.Instantiate(Resources.Load(resource, typeof(GameObject))))) as GameObject;
		// Parents the effect to this persistent object at a world position, whereas the one-shot
		// variant attaches it to the caller's transform at a local offset.
		go.transform.parent = transform;
		go.transform.position = worldPos;
	}

	public void PlayParticleEffectOneShot(Constants.ParticleEffect effect, Transform parent, Vector3 localPos)
	{
		string resource = DataGlobals.Instance.GetParticleEffectStringId(effect);
		if (resource == null) { return; }

		GameObject go = ((Object.Instantiate(Resources.Load(resource, typeof(GameObject))))) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = localPos;
	}

	public ParticleEffectScript PlayParticleEffectLooping(Constants.ParticleEffect effect, Vector3 worldPos, VoidCallback cb)
	{
		string resource = DataGlobals.Instance.GetParticleEffectStringId(effect);
		if (resource == null) { return null; }

		GameObject go = ((Object.Instantiate(Resources.Load(resource, typeof(GameObject))))) as GameObject;
		go.transform.parent = transform;
		go.transform.position = worldPos;


		ParticleEffectScript script = go.GetComponent<ParticleEffectScript>();
		// The callback is handed to the effect's script, and the script is returned so the caller
		// keeps a handle to the looping effect.
		script.SetCallback(cb);
		return script;
	}

	public void DestroyYoSelf()
	{
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}
}
