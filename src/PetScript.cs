using UnityEngine;

/// <summary>
/// A pet in battle, made by ContainerPuzzleMenu for each active pet and tied to its button. It
/// walks along behind the hero; using it shows its power, and its button comes back once its
/// cooldown has passed.
/// </summary>
public class PetScript : MonoBehaviour
{
	public ButtonPetUse _thisButton;

	private string _power;
	/// <summary>
	/// Seconds between uses.
	/// </summary>
	private int _cooldown;
	private float _cooldownLeft = 0;
	private bool _isCoolingDown = false;
	/// <summary>
	/// How far behind the hero it walks: where it was made, from the hero.
	/// </summary>
	private float _offsetX;

	void Start()
	{
		_offsetX = transform.position.x - HeroScript.Instance.transform.position.x;
	}

	void Update()
	{
		transform.position = new Vector3(HeroScript.Instance.transform.position.x + _offsetX, transform.position.y, transform.position.z);

		if (_isCoolingDown)
		{
			_cooldownLeft -= Time.deltaTime;
			if (_cooldownLeft <= 0)
			{
				_isCoolingDown = false;
				_thisButton.isEnabled = true;
			}
		}
	}

	public void SetPower(string power)
	{
		_power = power;
	}

	public void SetCooldown(int seconds)
	{
		_cooldown = seconds;
	}

	/// <summary>
	/// Called when its button is clicked; the button stays off until the cooldown ends.
	/// </summary>
	public void UsePet()
	{
		_cooldownLeft = _cooldown;
		_isCoolingDown = true;
		GuiGlobals.Instance.ShowBattleText(_power, transform.position + new Vector3(0f, 5f, 0f), (Color32)Color.green, 1.0f);
	}
}
