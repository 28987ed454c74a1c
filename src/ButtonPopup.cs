/*
 * A reward popup built on the reveal slide-in. _OnAwake finds and hides the Reward child,
 * SetRewardInfo fills its sprite and amount and shows it, and Show then slides the panel up with
 * the shop paused. ButtonReveal.Show ends by calling _OnShow, which grants the reward to the
 * player by category and rewrites the amount label. The grant needs _rewardId set and the Reward
 * child active, so SetRewardInfo has to come before Show.
 */
using UnityEngine;

public class ButtonPopup : ButtonReveal {//Pops up when there's a level up (recipe unlock/new monster, etc)
	protected GameObject _rewardGO;
	protected UILabel _amount;
	protected UISprite _graphic;

	protected string _rewardId;
	//==============================
	// External calls
	//==============================
	public override void _OnAwake() {
		// Runs the reveal and picture-message setup before finding the reward parts.
		base._OnAwake();
		_rewardGO = transform.Find("Reward").gameObject;
		Transform reward = _rewardGO.transform;
		_graphic = reward.Find("Graphic").GetComponent<UISprite>();
		_amount = reward.Find("Amount").GetComponent<UILabel>();
		_rewardGO.SetActive(false);
	}
	public override void _OnShow() {
		// Every run grants the reward again, so showing the same reward twice adds it twice.
		if(_rewardId != null && _rewardGO.activeSelf) {		
			RewardData reward = DataGlobals.Instance.GetRewardData(_rewardId);

			int amount = reward.GetAmount();
			string name = reward.GetName();
			if(reward.GetCategory() == Constants.RewardCategory.Currency) {
				// Only the id "gold", in any letter case, adds currency. The label keeps the plain
				// amount set by SetRewardInfo.
				switch(reward.GetId().ToLower()) {
					case "gold" :
						PlayerGlobals.Instance.AddGold(amount);
						break;
				}
			} else if(reward.GetCategory() == Constants.RewardCategory.Equipment) {
				EquipmentData equipment = DataGlobals.Instance.GetEquipmentById(reward.GetId());
				if(equipment == null) {
					// Logs an error naming the id when the equipment lookup returns null.
					HelperGlobals.Instance.SendMessage(string.Format("Equipment data NULL for {0}", reward.GetId()), Constants.DebugType.Error);
				}
				name = equipment.name;
				PlayerGlobals.Instance.AddItemToStorage(reward.GetId(),amount);
				// The bracketed hex is an NGUI color tag around the name, and [-] ends it.
				_amount.text = string.Format("[{0}]{1}[-] x{2} Received","FFD035",name, amount );
			} else if(reward.GetCategory() == Constants.RewardCategory.Fixture) {
				// Fixtures only change the label here, and no player state is updated.
				FixtureData fixture = DataGlobals.Instance.GetFixtureById(reward.GetId());
				name = fixture.name;

				_amount.text = string.Format("[{0}]{1}[-] Unlocked","FFD035",name);
			} else if(reward.GetCategory() == Constants.RewardCategory.Recipe) {
				RecipeData recipe = DataGlobals.Instance.GetRecipeData(reward.GetId());
				name = recipe.name;
				PlayerGlobals.Instance.AddRecipe(reward.GetId());
				_amount.text = string.Format("[{0}]{1}[-] Learned","FFD035",name);
			} else if(reward.GetCategory() == Constants.RewardCategory.Outfit) {
				DecorationData outfit = DataGlobals.Instance.GetDecorationData(reward.GetId());
				name = outfit.name;
				PlayerGlobals.Instance.AddOutfit(reward.GetId());
				_amount.text = string.Format("[{0}]{1}[-] Obtained","FFD035",name);
			} else if(reward.GetCategory() == Constants.RewardCategory.Bag) {
				ProductData bag = DataGlobals.Instance.GetProductData(reward.GetId());
				name = bag.name;
				PlayerGlobals.Instance.AddBag(reward.GetId());
				_amount.text = string.Format("[{0}]{1}[-] Acquired","FFD035",name);
			} else if(reward.GetCategory() == Constants.RewardCategory.Dungeon) {
				// Unlocks every customer class listed for the world with this id.
				PlayerGlobals.Instance.AddUnlockedClasses(DataGlobals.Instance.GetWorldDataById(reward.GetId()).GetAllCustomers());
				_amount.text = string.Format("New world unlocked");
			}
		}
	}


	public void Show(string reward) {
		SetRewardInfo(reward);
		// Non-hidden path, so the panel stays up and waits for the back button instead of sliding
		// away.
		Show(false, 2.5f);
	}

	public void SetRewardInfo(string rewardId) {
		_rewardId = rewardId;
		RewardData reward = DataGlobals.Instance.GetRewardData(_rewardId);
		_graphic.spriteName = reward.GetSprite();
		_graphic.MakePixelPerfect();
		_amount.text = reward.GetAmount().ToString();
		_rewardGO.SetActive(true);
	}
}
