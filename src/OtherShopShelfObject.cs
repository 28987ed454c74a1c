/*
 * A shop table with two customer figures and two item slots that start hidden. The owning shop
 * sets the kind it serves through Initialize. On a timer, the shop calls RandomizeArtifacts, which
 * clears the table and refills each figure and slot by chance from random character and item data.
 */
using UnityEngine;

public class OtherShopShelfObject : MonoBehaviour
{
	private CharacterObject _customer1, _customer2;
	private ButtonMerch _itemSlot1, _itemSlot2;
	/// <summary>
	/// Stays Restaurant until Initialize sets the kind.
	/// </summary>
	protected Constants.DungeonEffect _otherShopType = Constants.DungeonEffect.Restaurant;

	private void Awake()
	{
		_customer1 = transform.Find("customer1").GetComponent<CharacterObject>();
		_customer2 = transform.Find("customer2").GetComponent<CharacterObject>();
		_itemSlot1 = transform.Find("item1").GetComponent<ButtonMerch>();
		_itemSlot2 = transform.Find("item2").GetComponent<ButtonMerch>();
	}

	/// <summary>
	/// Start hides everything even if Initialize already ran, which changes nothing because
	/// Initialize hides the same four objects.
	/// </summary>
	private void Start()
	{
		_Initialize();
	}

	private void _Initialize()
	{
		_customer1.gameObject.SetActive(false);
		_customer2.gameObject.SetActive(false);
		_itemSlot1.gameObject.SetActive(false);
		_itemSlot2.gameObject.SetActive(false);
	}

	public void Initialize(Constants.DungeonEffect effect)
	{
		_Initialize();
		_otherShopType = effect;
		_itemSlot1.SetType(_otherShopType);
		_itemSlot2.SetType(_otherShopType);
	}

	public void ResetItems()
	{
		_itemSlot1.gameObject.SetActive(false);
		_itemSlot2.gameObject.SetActive(false);
		_customer1.gameObject.SetActive(false);
		_customer2.gameObject.SetActive(false);
	}

	private void Update()
	{
		return;
	}

	/// <summary>
	/// Does nothing while paused or for kinds other than boutique and restaurant. Each customer
	/// appears with 75 in 100 odds, since Random.Range(0, 100) yields 0 to 99 and must be below 75.
	/// </summary>
	public void RandomizeArtifacts()
	{
		if (GuiGlobals.Instance.IsPaused())
		{
			return;
		}

		if (_otherShopType != Constants.DungeonEffect.Boutique && _otherShopType != Constants.DungeonEffect.Restaurant)
		{
			return;
		}

		ResetItems();

		AnimatorData data = DataGlobals.Instance.GetAnimatorDataById(DataGlobals.Instance.GetRandomCharacterId());
		if (data != null && Random.Range(0, 100) < 75)
		{
			_customer1.SetGraphicNonSpecial(data.GetRandomHair(), data.GetRandomClothing(), data.GetRandomSkin());
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, _customer1.transform);
			_customer1.gameObject.SetActive(true);
		}
		data = DataGlobals.Instance.GetAnimatorDataById(DataGlobals.Instance.GetRandomCharacterId());
		if (data != null && Random.Range(0, 100) < 75)
		{
			_customer2.SetGraphicNonSpecial(data.GetRandomHair(), data.GetRandomClothing(), data.GetRandomSkin());
			GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, _customer2.transform);
			_customer2.gameObject.SetActive(true);
		}

		string id = null;

		switch (_otherShopType)
		{
		default:
			break;
		case Constants.DungeonEffect.Restaurant:
			// One roll picks the item source for both slots: below 65, both draw gifts; otherwise,
			// both draw restaurant items. Each slot appears when Random.Range(1, 100), which
			// yields 1 to 99, is below 70, giving 69 in 99 chances.
			int radius = Random.Range(0, 100);
			if (Random.Range(1, 100) < 70)
			{
				// Item in restaurant can be a gift or a food item
				if (radius < 65)
				{
					id = PlayerGlobals.Instance.GetRandomGiftForClickable();
				}
				else
				{
					id = DataGlobals.Instance.GetRandomRestaurantId();
				}

				// A null id leaves the slot hidden.
				if (id != null)
				{
					_itemSlot1.SetItemAndSprite(id, DataGlobals.Instance.GetEquipmentById(id).sprite);
					GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, _itemSlot1.transform);
					_itemSlot1.gameObject.SetActive(true);
				}
			}
			if (Random.Range(1, 100) < 70)
			{
				// Item in restaurant can be a gift or a food item
				if (radius < 65)
				{
					id = PlayerGlobals.Instance.GetRandomGiftForClickable();
				}
				else
				{
					id = DataGlobals.Instance.GetRandomRestaurantId();
				}


				if (id != null)
				{
					_itemSlot2.SetItemAndSprite(id, DataGlobals.Instance.GetEquipmentById(id).sprite);
					GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, _itemSlot2.transform);
					_itemSlot2.gameObject.SetActive(true);
				}
			}

			break;
		case Constants.DungeonEffect.Boutique:
			// Boutique slots fill less often, with 19 in 99 chances each, and take the sprite from
			// decoration data instead of equipment data.
			if (Random.Range(1, 100) < 20)
			{
				id = DataGlobals.Instance.GetRandomBoutiqueId();

				if (id != null)
				{
					_itemSlot1.SetItemAndSprite(id, DataGlobals.Instance.GetDecorationData(id).sprite, false);
					GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, _itemSlot1.transform);
					_itemSlot1.gameObject.SetActive(true);
				}
			}
			if (Random.Range(1, 100) < 20)
			{
				id = DataGlobals.Instance.GetRandomBoutiqueId();

				if (id != null)
				{
					_itemSlot2.SetItemAndSprite(id, DataGlobals.Instance.GetDecorationData(id).sprite, false);
					GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.DustOff, _itemSlot2.transform);
					_itemSlot2.gameObject.SetActive(true);
				}
			}
			break;
		}
	}
}
