/*
 * Runs a training screen where the player spends gold to raise stats, either by training one
 * chosen category or by buying a character level. Opening the window saves the current GUI mode,
 * draws the character and both equipment slots, resets the chosen training item and pauses the
 * shop; closing hides those sprites, restores the saved mode and unpauses. Both training paths
 * read and write shared player state through PlayerGlobals, disable the buttons while they run,
 * and finish in _ResetItem, which clears the item, rereads every stat label and enables the
 * buttons again. Category training animates the experience bar through chained iTween callbacks,
 * while levelling runs a coroutine that applies gains one stat at a time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class ContainerTrainingMenu : BaseWindow {
    private tk2dSprite _spriteSkin;
    private tk2dSprite _spriteHair;
    private tk2dSprite _spriteClothing;
    private GameObject _spriteCardio;
    private GameObject _spriteStrength;

    private Transform _categories;
    private UIButton _buttonTrain;

    private UIButton _buttonItem;
    private UILabel _itemLabel;
    private UILabel _costLabel;
    private tk2dSprite _itemSprite;
    /// <summary>
    /// Id of the equipment item to consume in the next session, or null for none; set by
    /// SetTrainingItem and cleared by _ResetItem or by a successful removal in the level-up
    /// coroutine.
    /// </summary>
    private string _itemToUse;
    private int _itemLevel = 1;

    private UIButton _buttonLevel;
    private UILabel _levelCostLabel;

    private Transform _equipTransform;
    private UIButton _buttonWeapon;
    private UIButton _buttonArmor;
    private tk2dSprite _weaponSprite;
    private tk2dSprite _armorSprite;
    private UIButton _weaponUnequip;
    private UIButton _armorUnequip;

    private UIProgressBar _expBar;
    private UILabel _str;
    private UILabel _def;
    private UILabel _chrm;
    private UILabel _gold;
    private UILabel _hp;
    private UILabel _lvl;

    /// <summary>
    /// Text for the item label whenever no item is chosen.
    /// </summary>
    private const string NO_ITEM_LABEL = "No items will be used for this session";

    /// <summary>
    /// StartCoroutine runs the body up to its first yield before returning, so the null check in
    /// _LevelUpCoroutine sees the value left by the previous run, which _ResetItem clears when that
    /// run ends.
    /// </summary>
    private Coroutine _levelRoutine;
    /// <summary>
    /// GUI mode that was active before this window opened, put back in _OnClose.
    /// </summary>
    private Constants.MenuButton prevMode = Constants.MenuButton.None;
    private static Dictionary<string, int> gf;

    /// <summary>
    /// Caches children by their hierarchy names and wires each click handler once; Transform.Find
    /// returns null for a missing child, so renaming any of these objects in the scene makes the
    /// chained GetComponent call throw here.
    /// </summary>
    public override void _OnAwake() {
        // Hair, clothing and the two stat highlights are children of the character sprite, so they
        // move with it and are found beneath it.
        _spriteSkin = transform.Find("GraphicCharacter").GetComponent<tk2dSprite>();
        _spriteHair = _spriteSkin.transform.Find("Hair").GetComponent<tk2dSprite>();
        _spriteClothing = _spriteSkin.transform.Find("Clothing").GetComponent<tk2dSprite>();
        _spriteStrength = _spriteSkin.transform.Find("STRENGTH").gameObject;
        _spriteCardio = _spriteSkin.transform.Find("HP").gameObject;

        _categories = transform.Find("TrainButtons");
        _buttonTrain = transform.Find("TrainButton").GetComponent<UIButton>();
        EventDelegate.Add(_buttonTrain.onClick, _OnTrainClick);

        _buttonItem = transform.Find("Item").GetComponent<UIButton>();
        EventDelegate.Add(_buttonItem.onClick, _OnItemClick);
        _itemSprite = _buttonItem.transform.Find("Sprite").GetComponent<tk2dSprite>();
        _itemLabel = _buttonItem.transform.Find("Label").GetComponent<UILabel>();

        _equipTransform = transform.Find("Equipment");
        _buttonWeapon = _equipTransform.Find("Weapon").GetComponent<UIButton>();
        _weaponSprite = _buttonWeapon.transform.Find("Sprite").GetComponent<tk2dSprite>();
        EventDelegate.Add(_buttonWeapon.onClick, _OnWeaponClick);
        _buttonArmor = _equipTransform.Find("Armor").GetComponent<UIButton>();
        _armorSprite = _buttonArmor.transform.Find("Sprite").GetComponent<tk2dSprite>();
        EventDelegate.Add(_buttonArmor.onClick, _OnArmorClick);
        _weaponUnequip = _equipTransform.Find("WeaponUnequip").GetComponent<UIButton>();
        EventDelegate.Add(_weaponUnequip.onClick, _OnWeaponUnequip);
        _armorUnequip = _equipTransform.Find("ArmorUnequip").GetComponent<UIButton>();
        EventDelegate.Add(_armorUnequip.onClick, _OnArmorUnequip);

        _costLabel = transform.Find("Cost").GetComponent<UILabel>();
        _expBar = transform.Find("ProgressBar").GetComponent<UIProgressBar>();
        _str = transform.Find("STR").GetComponent<UILabel>();
        _def = transform.Find("DEF").GetComponent<UILabel>();
        _chrm = transform.Find("CHRM").GetComponent<UILabel>();
        _gold = transform.Find("GOLD").GetComponent<UILabel>();
        _hp = transform.Find("HP").GetComponent<UILabel>();
        _lvl = transform.Find("LVL").GetComponent<UILabel>();

        _buttonLevel = transform.Find("LevelButton").GetComponent<UIButton>();
        _levelCostLabel = transform.Find("LevelCost").GetComponent<UILabel>();
        EventDelegate.Add(_buttonLevel.onClick, _OnClickLevelUp);
    }

    void OnUpdate() {
    }

    public override void _OnBack() {
        Close();
    }

    public override void _OnOpen() {
        // The mode is saved before it is switched so that _OnClose can restore it.
        prevMode = GuiGlobals.Instance.GetMode();
        GuiGlobals.Instance.SetMode(Constants.MenuButton.Training);

        _spriteSkin.spriteId = _spriteSkin.GetSpriteIdByName(PlayerGlobals.Instance.GetSelfSkin());
        _spriteHair.spriteId = _spriteHair.GetSpriteIdByName(PlayerGlobals.Instance.GetSelfHair());
        _spriteHair.color = (Color)PlayerGlobals.Instance.GetSelfHairColor();
        _spriteClothing.spriteId = _spriteClothing.GetSpriteIdByName(PlayerGlobals.Instance.GetSelfClothing());
        _spriteSkin.gameObject.SetActive(true);

        // Resetting on each open makes the costs and stat labels match the player's current
        // values.
        _ResetItem();
        _itemSprite.gameObject.SetActive(true);

        RefreshArmor();
        _armorSprite.gameObject.SetActive(true);
        RefreshWeapon();
        _weaponSprite.gameObject.SetActive(true);

        // The tutorial overlay appears only while tutorials are on, and is marked complete right
        // away so it shows once.
        if (!PlayerGlobals.Instance.HasSeenTutorial("equip_tutorial") && GuiGlobals.Instance.IsTutorialOn()) {
            GuiGlobals.Instance.ShowMessageOverlay("Welcome to the training grounds! Here you can equip an armor piece and weapon to aid you in dungeons. Consuming an item to train may also give a chance of gaining additional stats", showBack: true);
            PlayerGlobals.Instance.CompleteTutorial("equip_tutorial");
        }
        // Paired with UnpauseShop in _OnClose.
        GuiGlobals.Instance.PauseShop();
        base._OnOpen();
    }

    /// <summary>
    /// b is the wanted state, but level caps override it: at level 30 or more the train button
    /// stays off, and the level button stays off once level, strength and defense all reach 30.
    /// Example: level 30, strength 30, defense 29 gives a disabled train button and a level button
    /// that follows b.
    /// </summary>
    private void _EnableButtons(bool b = true) {
        if (PlayerGlobals.Instance.GetCharacterLevel() >= 30) {
            _buttonTrain.isEnabled = false;
        } else {
            _buttonTrain.isEnabled = b;
        }
        _buttonItem.isEnabled = b;
        // The back button is switched too, so the window can't be closed by it while a session is
        // still animating.
        _backButton.isEnabled = b;
        if (PlayerGlobals.Instance.GetCharacterLevel() >= 30 && PlayerGlobals.Instance.GetStrBonusFlat() >= 30 && PlayerGlobals.Instance.GetDefBonusFlat() >= 30) {
            _buttonLevel.isEnabled = false;
            _costLabel.text = String.Format("[FFCF34]MAXED[-]G");
        } else {
            _buttonLevel.isEnabled = b;
        }
    }

    /// <summary>
    /// Clears any overlay and opens the consumables list filtered to weapons; RefreshWeapon is
    /// public so the slot can be redrawn after a choice.
    /// </summary>
    private void _OnWeaponClick() {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty);
        GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Weapon, Constants.SpecialCategory.None);
    }

    /// <summary>
    /// Clears the player's weapon first so the redraw shows the placeholder.
    /// </summary>
    private void _OnWeaponUnequip() {
        PlayerGlobals.Instance.ResetSelfWeapon();
        RefreshWeapon();
    }

    /// <summary>
    /// A null weapon id shows the placeholder sprite; otherwise the id is looked up in equipment
    /// data and its sprite is shown and activated.
    /// </summary>
    public void RefreshWeapon() {
        string weaponId = PlayerGlobals.Instance.GetSelfWeapon();
        if (weaponId == null) {
            _weaponSprite.SetSprite("qmark00");
        } else {
            _weaponSprite.SetSprite(DataGlobals.Instance.GetEquipmentById(weaponId).sprite);
            _weaponSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Same flow as the weapon slot, filtered to armor.
    /// </summary>
    private void _OnArmorClick() {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty);
        GuiGlobals.Instance.ShowConsumablesMenu(Constants.SellablesCategory.Armor, Constants.SpecialCategory.None);
    }

    private void _OnArmorUnequip() {
        PlayerGlobals.Instance.ResetSelfArmor();
        RefreshArmor();
    }

    /// <summary>
    /// Mirrors RefreshWeapon for the armor slot.
    /// </summary>
    public void RefreshArmor() {
        string armorId = PlayerGlobals.Instance.GetSelfArmor();
        if (armorId == null) {
            _armorSprite.SetSprite("qmark00");
        } else {
            _armorSprite.SetSprite(DataGlobals.Instance.GetEquipmentById(armorId).sprite);
            _armorSprite.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Puts the screen back to idle: no item, fresh cost labels and stat values, stat highlights
    /// and bar hidden, _levelRoutine cleared and buttons enabled. Runs on open, after each training
    /// or level-up, and when SetTrainingItem receives no item.
    /// </summary>
    private void _ResetItem() {
        _itemSprite.SetSprite(_itemSprite.GetSpriteIdByName("qmark00"));
        _itemToUse = null;
        _itemLevel = 1;
        _itemLabel.text = NO_ITEM_LABEL;

        // Fully maxed means level, strength and defense all at 30 or more; then only the level
        // cost label changes here, and _EnableButtons at the end writes the MAXED text into
        // _costLabel.
        if (PlayerGlobals.Instance.GetCharacterLevel() >= 30 && PlayerGlobals.Instance.GetStrBonusFlat() >= 30 && PlayerGlobals.Instance.GetDefBonusFlat() >= 30) {
            _levelCostLabel.text = String.Format("[FFCF34]MAXED[-]");
        } else {
            _costLabel.text = String.Format("Cost: [FFCF34]{0}[-]G", _GetCostFormula());
            _levelCostLabel.text = String.Format("Cost: [FFCF34]{0}[-]G", PlayerGlobals.Instance.GetLevelTrainingCost());
        }
        _spriteCardio.SetActive(false);
        _spriteStrength.SetActive(false);
        _expBar.gameObject.SetActive(false);
        _str.text = String.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetStrBonusFlat());
        _def.text = String.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetDefBonusFlat());
        _chrm.text = String.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharmBonusFlat());
        _gold.text = String.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetGoldBonusFlat());
        _lvl.text = String.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterLevel());
        _hp.text = String.Format("[B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterHP());
        // The bar starts empty; each _Increase method then sets it to the trained stat's current
        // fraction.
        _expBar.value = 0;
        _levelRoutine = null;
        _EnableButtons(true);
    }

    /// <summary>
    /// Training costs the same as a level, so the two cost labels show the same number.
    /// </summary>
    private int _GetCostFormula() {
        return (PlayerGlobals.Instance.GetLevelTrainingCost());
    }

    public override void _OnClose() {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty);
        _spriteSkin.gameObject.SetActive(false);
        _itemSprite.gameObject.SetActive(false);
        _spriteStrength.SetActive(false);
        _spriteCardio.SetActive(false);
        _armorSprite.gameObject.SetActive(false);
        _weaponSprite.gameObject.SetActive(false);
        // Restores the mode saved in _OnOpen.
        GuiGlobals.Instance.SetMode(prevMode);
        GuiGlobals.Instance.UnpauseShop();
        base._OnClose();
    }

    protected void _OnItemClick() {
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty);
        GuiGlobals.Instance.ShowTrainingItemMenu();
    }

    /// <summary>
    /// Lights the highlight for "STRENGTH" or "HP" and hides both for any other name, which covers
    /// DEFENSE, CHARM and GOLD BONUS, then floats a text over the character. After 2 s it hides the
    /// bar label and after 0.5 s more resets the screen, so the buttons stay disabled for about 2.5
    /// s.
    /// </summary>
    IEnumerator _ShowIncreaseMessage(int amt, int bonus, string stat) {
        switch (stat) {
            case "STRENGTH":
                _spriteStrength.SetActive(true);
                _spriteCardio.SetActive(false);
                break;
            case "HP":
                _spriteStrength.SetActive(false);
                _spriteCardio.SetActive(true);
                break;
            default:
                _spriteStrength.SetActive(false);
                _spriteCardio.SetActive(false);
                break;
        }
        // The character's local position is taken as a point in this window's space, moved to
        // world space and then projected by the UI camera to get the screen point for the floating
        // text.
        Vector3 wPos = _spriteSkin.transform.localPosition;
        wPos = transform.TransformPoint(wPos);
        wPos = GuiGlobals.Instance.GetUICamera().WorldToScreenPoint(wPos);
        GuiGlobals.Instance.ShowAnimatedText(string.Format("^cf6af{0} INCREASED!", stat), wPos, 1.25f, showShadow: true);
        yield return new WaitForSeconds(2f);
        _expBar.transform.Find("Label").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        _ResetItem();
    }

    /// <summary>
    /// Target of iTween's "onupdate", called by name, so renaming it breaks the bar animation. A
    /// value of 1 or more wraps to 0, so a filled lap shows as empty when the next lap starts.
    /// </summary>
    public void _UpdateBar(float value) {
        _expBar.value = value;
        if (_expBar.value >= 1) {
            _expBar.value = 0;
        }
    }

    /// <summary>
    /// vecParams packs the start fill in x, the target in laps in y (whole part for full fills
    /// still to run, fraction for the final fill) and a flag in z that is set once a lap has
    /// finished. Example: x 0.4, y 2.3 tweens 0.4 to 1, calls back with (0, 1.3, 1), tweens 0 to 1,
    /// calls back with (0, 0.3, 1), then shows the label and tweens 0 to 0.3.
    /// </summary>
    private void _UpdateExpBar(Vector3 vecParams) {
        // valNum counts the full laps left; for a y below 1 it is 0 and the final branch runs.
        int valNum = (int)Mathf.FloorToInt(vecParams.y);
        float newVal = vecParams.y;
        if (valNum > 0) { newVal = vecParams.y % valNum; }
        if (valNum > 0) {
            // iTween calls "_UpdateBar" on each step and "_UpdateExpBar" at the end by name on
            // this gameObject, handing over the next lap's parameters.
            Hashtable iTweenArgs = new Hashtable() {
            {"from",vecParams.x},
            {"to",1.0f},
            {"time",0.5f},
            {"onupdate","_UpdateBar"},
            {"oncomplete","_UpdateExpBar"},
            {"oncompleteparams",new Vector3(0,vecParams.y-1,1) }
        };
            iTween.ValueTo(this.gameObject, iTweenArgs);
        } else {
            // The label shows only after at least one lap has finished, since only the callback
            // sets z to 1.
            if (vecParams.z >= 1)
                _expBar.transform.Find("Label").gameObject.SetActive(true);
            Hashtable iTweenArgs = new Hashtable() {
            {"from",vecParams.x},
            {"to",newVal},
            {"time",0.5f},
            {"onupdate","_UpdateBar"}
        };
            iTween.ValueTo(this.gameObject, iTweenArgs);
        }
    }

    /// <summary>
    /// Starts the bar at strength's current fraction (1 or more shows as 0), gets the new fraction
    /// for amt plus bonus from PlayerGlobals, animates to it and starts the message coroutine; the
    /// sum means the order of the two arguments doesn't matter.
    /// </summary>
    private void _IncreaseStrength(int amt, int bonus) {
        float vecX = PlayerGlobals.Instance.GetStrPercent();
        if (vecX >= 1)
            vecX = 0;
        _UpdateBar(vecX);
        float vecY = PlayerGlobals.Instance.GetNewStrPercent(amt + bonus);
        _UpdateExpBar(new Vector3(vecX, vecY, 0));
        StartCoroutine(_ShowIncreaseMessage(amt, bonus, "STRENGTH"));
    }

    /// <summary>
    /// Same as _IncreaseStrength, using the defense fractions and the "DEFENSE" message.
    /// </summary>
    private void _IncreaseDef(int amt, int bonus) {
        float vecX = PlayerGlobals.Instance.GetDefPercent();
        if (vecX >= 1)
            vecX = 0;
        _UpdateBar(vecX);
        float vecY = PlayerGlobals.Instance.GetNewDefPercent(amt + bonus);
        _UpdateExpBar(new Vector3(vecX, vecY, 0));
        StartCoroutine(_ShowIncreaseMessage(amt, bonus, "DEFENSE"));
    }

    /// <summary>
    /// Same pattern using the charm fractions.
    /// </summary>
    private void _IncreaseCharm(int amt, int bonus) {
        float vecX = PlayerGlobals.Instance.GetCharmPercent();
        if (vecX >= 1)
            vecX = 0;
        _UpdateBar(vecX);
        float vecY = PlayerGlobals.Instance.GetNewCharmPercent(amt + bonus);
        _UpdateExpBar(new Vector3(vecX, vecY, 0));
        StartCoroutine(_ShowIncreaseMessage(amt, bonus, "CHARM"));
    }

    /// <summary>
    /// Same pattern using the gold bonus fractions.
    /// </summary>
    private void _IncreaseGoldBonus(int amt, int bonus) {
        float vecX = PlayerGlobals.Instance.GetGoldPercent();
        if (vecX >= 1)
            vecX = 0;
        _UpdateBar(vecX);
        float vecY = PlayerGlobals.Instance.GetNewGoldPercent(amt + bonus);
        _UpdateExpBar(new Vector3(vecX, vecY, 0));
        StartCoroutine(_ShowIncreaseMessage(amt, bonus, "GOLD BONUS"));
    }

    private void _IncreaseRandom(int amt, int bonus) {
        // Random.Range with int bounds excludes the maximum, so each of the four stats has a 1 in
        // 4 chance.
        switch (UnityEngine.Random.Range(0, 4)) {
            case 0:
                HelperGlobals.Instance.SendMessage("Increasing STR", Constants.DebugType.Message);
                _IncreaseStrength(amt, bonus);
                break;
            case 1:
                HelperGlobals.Instance.SendMessage("Increasing DEF", Constants.DebugType.Message);
                _IncreaseDef(amt, bonus);
                break;
            case 2:
                HelperGlobals.Instance.SendMessage("Increasing CHARM", Constants.DebugType.Message);
                _IncreaseCharm(amt, bonus);
                // Only the charm case also adds a popularity point.
                PlayerGlobals.Instance.AddPopularityPoints(1);
                break;
            case 3:
                HelperGlobals.Instance.SendMessage("Increasing GOLD", Constants.DebugType.Message);
                _IncreaseGoldBonus(amt, bonus);
                break;
        }
    }

    /// <summary>
    /// A null id or level -1 clears the selection through _ResetItem; otherwise the item is stored
    /// with its level, its sprite and removal warning are shown and the sellables menu is closed.
    /// </summary>
    public void SetTrainingItem(string id, int level) {
        if (id == null || level == -1) {
            _ResetItem();
        } else {
            _itemToUse = id;
            _itemLevel = level;
            _itemSprite.spriteId = _itemSprite.GetSpriteIdByName(DataGlobals.Instance.GetEquipmentById(_itemToUse).sprite);
            GuiGlobals.Instance.HideSellablesMenu();
            _itemLabel.text = String.Format("1x [B7FFC1]{0}[-] will be removed from inventory\n", DataGlobals.Instance.GetEquipmentById(_itemToUse).name);
        }
    }

    /// <summary>
    /// The item's rarity is the base bonus that _OnTrainClick spreads by a random roll.
    /// </summary>
    private int _GetBonusScore(string item) {
        return DataGlobals.Instance.GetEquipmentById(item).rarity;
    }

    /// <summary>
    /// Applies one level-up: works out base gains from the level, adds an optional bonus from the
    /// consumed item, clamps all gains, then applies strength, defense, charm, gold and level with
    /// pauses, writing "old -&gt; new (+diff)" into each label. It finishes by counting the session
    /// and resetting the screen.
    /// </summary>
    private IEnumerator _LevelUpCoroutine() {
        if (_levelRoutine == null) {
            GuiGlobals.Instance.PlayParticleEffectOneShot(Constants.ParticleEffect.LevelUpEffect, _spriteSkin.transform);

            // Below level 30, gains follow parity: an odd level gives strength, an even level
            // gives defense and charm, and a multiple of 3 gives gold. Example: level 6 gives
            // defense, charm and gold but no strength.
            int strUp = PlayerGlobals.Instance.GetCharacterLevel() % 2;
            if (PlayerGlobals.Instance.GetCharacterLevel() >= 30) {
                strUp = PlayerGlobals.Instance.GetTotalLevelsTrained() % 2;
            }
            int defUp = strUp > 0 ? 0 : 1;
            int charmUp = PlayerGlobals.Instance.GetCharacterLevel() % 2 == 0 ? 1 : 0;
            int goldUp = PlayerGlobals.Instance.GetCharacterLevel() % 3 == 0 ? 1 : 0;
            // From level 30 each base gain is an independent roll: charm and gold hit on 2 of 5
            // values (40%), strength and defense on 2 of 4 (50%).
            if (PlayerGlobals.Instance.GetCharacterLevel() >= 30) {
                charmUp = (UnityEngine.Random.Range(0, 5) < 2 ? 1 : 0);
                goldUp = (UnityEngine.Random.Range(0, 5) < 2 ? 1 : 0);
                strUp = (UnityEngine.Random.Range(0, 4) < 2 ? 1 : 0);
                defUp = (UnityEngine.Random.Range(0, 4) < 2 ? 1 : 0);
            }
            int strUpExp = 0, defUpExp = 0, charmUpExp = 0, goldUpExp = 0;
            bool bonusGet = false;
            if (_itemToUse != null) {
                EquipmentData eq = DataGlobals.Instance.GetEquipmentById(_itemToUse);
                // The item's bonus chance is rarity times 20 capped at 80, then adjusted by
                // GetStatBonusPercent. Example: rarity 3 gives 60, rarity 5 gives 100 capped to
                // 80.
                int lvlBonus = Mathf.Clamp(eq.rarity * 20, 0, 80);
                lvlBonus = PlayerGlobals.Instance.GetStatBonusPercent(lvlBonus);
                // Range(0, 100) yields 0 to 99, so a value of 60 wins 60 times in 100.
                if (UnityEngine.Random.Range(0, 100) < lvlBonus) {
                    if (eq.GetAugments().Count == 0) {
                        bonusGet = true;
                        // no augment, random extra chance
                        int roll = UnityEngine.Random.Range(0, 100);
                        // Without augments the bonus point goes to defense 20%, strength 20%, gold
                        // 30% or charm 30%.
                        if (roll < 20) {
                            defUpExp += 1;
                        } else if (roll < 40) {
                            strUpExp += 1;
                        } else if (roll < 70) {
                            goldUpExp += 1;
                        } else {
                            charmUpExp += 1;
                        }
                    } else {
                        // Each augment adds between 1 and its value to its stat. Defense, attack
                        // and unknown keys set bonusGet and so stop later augments; gold and charm
                        // augments don't, so the loop keeps going after them.
                        foreach (KeyValuePair<string, int> kvp in eq.GetAugments()) {
                            if (bonusGet)
                                continue;
                            switch (kvp.Key) {
                                case "defUp":
                                case "defense_up":
                                case "defense":
                                    defUpExp += UnityEngine.Random.Range(1, kvp.Value + 1);
                                    bonusGet = true;
                                    break;
                                case "atkUp":
                                case "attack_up":
                                case "attack":
                                    strUpExp += UnityEngine.Random.Range(1, kvp.Value + 1);
                                    bonusGet = true;
                                    break;
                                case "goldUp":
                                case "gold_up":
                                    goldUpExp += UnityEngine.Random.Range(1, kvp.Value + 1);
                                    break;
                                case "charmUp":
                                case "charm_up":
                                    charmUpExp += UnityEngine.Random.Range(1, kvp.Value + 1);
                                    break;
                                default:
                                    switch (UnityEngine.Random.Range(0, 4)) {
                                        case 0:
                                            strUpExp += 1;
                                            break;
                                        case 1:
                                            defUpExp += 1;
                                            break;
                                        case 2:
                                            goldUpExp += 1;
                                            break;
                                        default:
                                            charmUpExp += 1;
                                            break;
                                    }
                                    bonusGet = true;
                                    break;
                            }
                        }
                        // Set after the loop in every case, so any won roll shows the bonus
                        // message.
                        bonusGet = true;
                    }
                }
                // The item is consumed whether or not the roll won, giving 2 exploration points;
                // the id is cleared only when the removal succeeds.
                if (PlayerGlobals.Instance.RemoveItemFromStorage(_itemToUse, 1)) {
                    PlayerGlobals.Instance.AddExplorationPoints(2);
                    _itemToUse = null;
                }
            }
            // At level 30 or more the strength bonus is capped at 2, defense gets exactly 1 when
            // strength got none and up to 2 otherwise, and the other bonuses cap at 1. Example: an
            // attack augment of 5 rolling 4 becomes 2 here.
            if (PlayerGlobals.Instance.GetCharacterLevel() >= 30) {
                strUp = Mathf.Clamp(strUp, 0, 1);
                defUp = Mathf.Clamp(defUp, 0, 1);
                charmUp = Mathf.Clamp(charmUp, 0, 1);
                goldUp = Mathf.Clamp(goldUp, 0, 1);
                strUpExp = Mathf.Clamp(strUpExp, 0, 2);
                if (strUpExp <= 0) {
                    defUpExp = 1;
                } else {
                    defUpExp = Mathf.Clamp(defUpExp, 0, 2);
                }
                charmUpExp = Mathf.Clamp(charmUpExp, 0, 1);
                goldUpExp = Mathf.Clamp(goldUpExp, 0, 1);
            } else {
                strUp = Mathf.Clamp(strUp, 0, 1);
                defUp = Mathf.Clamp(defUp, 0, 1);
                charmUp = Mathf.Clamp(charmUp, 0, 1);
                goldUp = Mathf.Clamp(goldUp, 0, 1);
                strUpExp = Mathf.Clamp(strUpExp, 0, 1);
                defUpExp = Mathf.Clamp(defUpExp, 0, 1);
                charmUpExp = Mathf.Clamp(charmUpExp, 0, 1);
                goldUpExp = Mathf.Clamp(goldUpExp, 0, 1);
            }
            int oldValue = 0;
            // Each stat is applied after a 0.5 s pause. The label's diff is taken from the value
            // read just before, so it includes both the bonus and the base gain; the sound plays
            // only for the base gain.
            yield return new WaitForSeconds(0.5f);
            oldValue = PlayerGlobals.Instance.GetStrBonusFlat();
            PlayerGlobals.Instance.IncreaseFlatStr(strUpExp);
            if (strUp > 0) {
                PlayerGlobals.Instance.IncreaseFlatStr(strUp);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER);
            }
            _str.text += String.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetStrBonusFlat(), PlayerGlobals.Instance.GetStrBonusFlat() - oldValue);

            yield return new WaitForSeconds(0.5f);
            oldValue = PlayerGlobals.Instance.GetDefBonusFlat();
            PlayerGlobals.Instance.IncreaseFlatDef(defUpExp);
            if (defUp > 0) {
                PlayerGlobals.Instance.IncreaseFlatDef(defUp);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER);
            }
            _def.text += String.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetDefBonusFlat(), PlayerGlobals.Instance.GetDefBonusFlat() - oldValue);
            yield return new WaitForSeconds(0.5f);
            oldValue = PlayerGlobals.Instance.GetCharmBonusFlat();
            PlayerGlobals.Instance.IncreaseFlatCharm(charmUpExp);
            if (charmUp > 0) {
                PlayerGlobals.Instance.IncreaseFlatCharm(charmUp);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER);
            }
            _chrm.text += String.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetCharmBonusFlat(), PlayerGlobals.Instance.GetCharmBonusFlat() - oldValue);
            yield return new WaitForSeconds(0.5f);
            oldValue = PlayerGlobals.Instance.GetGoldBonusFlat();
            PlayerGlobals.Instance.IncreaseFlatGold(goldUpExp);
            if (goldUp > 0) {
                PlayerGlobals.Instance.IncreaseFlatGold(goldUp);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER);
            }
            _gold.text += String.Format(" [E68F8F]->[-] [B8FFC1]{0}[-] [FFD035](+{1})[-]", PlayerGlobals.Instance.GetGoldBonusFlat(), PlayerGlobals.Instance.GetGoldBonusFlat() - oldValue);
            yield return new WaitForSeconds(0.5f);
            // HP is read after the level increase, so the label shows the new level's HP.
            PlayerGlobals.Instance.IncreaseCharacterLevel(1);
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_FASTER);
            _hp.text += String.Format(" [E68F8F]->[-] [B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterHP());
            if (bonusGet) {
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.PRIZE_SLOW, 1);
                _hp.text += "\n[B8FFC1]Bonus EXP Get![-]";
            }

            yield return new WaitForSeconds(0.7f);
            GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FANFARE);
            _lvl.text += String.Format(" [E68F8F]->[-] [B8FFC1]{0}[-]", PlayerGlobals.Instance.GetCharacterLevel());
            // Uses the new level, so reaching 30 here is marked as max.
            if (PlayerGlobals.Instance.GetCharacterLevel() >= 30) {
                _lvl.text += " (MAX)";
            }

            // Counts as a training session and gives 2 exploration points, on top of the 2 from a
            // consumed item.
            PlayerGlobals.Instance.AddTotalTimesTrained(1);
            PlayerGlobals.Instance.AddExplorationPoints(2);
            yield return new WaitForSeconds(0.5f);

            yield return new WaitForSeconds(1.25f);
            // About 5 s after the first step; _ResetItem also clears _levelRoutine so the next
            // level-up can run.
            _EnableButtons(true);
            _ResetItem();
        }
    }

    /// <summary>
    /// Refuses when fully maxed; otherwise SubtractGold both checks and charges the level cost, and
    /// only a successful charge disables the buttons and starts the coroutine. On failure just the
    /// back button is enabled again, since nothing else was disabled.
    /// </summary>
    protected void _OnClickLevelUp() {
        if (PlayerGlobals.Instance.GetCharacterLevel() >= 30 && PlayerGlobals.Instance.GetDefBonusFlat() >= 30 && PlayerGlobals.Instance.GetStrBonusFlat() >= 30) {
            GuiGlobals.Instance.ShowSimpleMessage("Already at MAX level");
            return;
        }
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty);
        if (PlayerGlobals.Instance.SubtractGold(PlayerGlobals.Instance.GetLevelTrainingCost()) ) {
            _EnableButtons(false);
            _levelRoutine = StartCoroutine(_LevelUpCoroutine());
        } else {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
            _backButton.isEnabled = true;
        }
    }

    /// <summary>
    /// Only the first toggled category trains, because of the break below. Gold is checked
    /// first, so a refusal leaves the item and the buttons as they were.
    /// </summary>
    protected void _OnTrainClick() {
        if (!PlayerGlobals.Instance.HasEnoughGold(_GetCostFormula())) {
            GuiGlobals.Instance.ShowSimpleMessage("You don't have enough money :(");
            return;
        }
        _EnableButtons(false);
        _expBar.gameObject.SetActive(true);
        int population = 0, bonus = 0;
        // The item is removed before gold is charged; on success its rarity becomes the base for
        // population, and if no item is chosen population stays 0.
        if (_itemToUse != null && PlayerGlobals.Instance.RemoveItemFromStorage(_itemToUse, 1)) {
            population = _GetBonusScore(_itemToUse);
        } else if (_itemToUse != null && !PlayerGlobals.Instance.RemoveItemFromStorage(_itemToUse, 1)) {
            GuiGlobals.Instance.ShowSimpleMessage("Cannot use that item");
            _EnableButtons(true);
            return;
        }

        if (PlayerGlobals.Instance.SubtractGold(_GetCostFormula())) {
            foreach (Transform trans in _categories) {
                if (trans.GetComponent<UIToggle>().value) {
                    // Int Range excludes the max and the result is floored at 0. Example: rarity 2
                    // gives Range(1, 6), so 1 to 5; with no item Range(-1, 0) gives -1, raised to
                    // 0.
                    population = Mathf.Max(0, UnityEngine.Random.Range(population - 1, population * 3));
                    // Range(-5, 5) yields -5 to 4, floored at 1, so bonus is 1 seven times in ten
                    // and 2, 3 or 4 once each.
                    bonus = Mathf.Max(1, UnityEngine.Random.Range(-5, 5));
                    // The toggle's object name picks the stat: "Strength" trains strength,
                    // "Cardio" trains defense, any other name picks one of four stats at random.
                    switch (trans.name) {
                        case "Strength":
                            _IncreaseStrength(bonus, population);
                            break;
                        case "Cardio":
                            _IncreaseDef(bonus, population);
                            break;
                        default:
                            _IncreaseRandom(bonus, population);
                            break;
                    }
                    break;
                }
            }
            // Counted as a session with 1 exploration point only when the gold was charged.
            PlayerGlobals.Instance.AddTotalTimesTrained(1);
            PlayerGlobals.Instance.AddExplorationPoints(1);
        }
    }
}
