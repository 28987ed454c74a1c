/*
 * Plays one short scene between the hero and a stored companion, then removes itself. Awake caches
 * the two on-screen characters and reads the companion id and data from the global player state.
 * Start dresses the hero and shows or hides the companion. OnEnable picks a scene and starts one
 * coroutine, which times dialogue with WaitForSeconds and writes unlocks, items, affinity or
 * popularity back to PlayerGlobals. The scenes built here go on to destroy the object, and the
 * OnDisable that follows gives ordinary companions one affinity point and clears the stored
 * companion id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CutsceneController : MonoBehaviour {

    /// <summary>
    /// Cached in Awake from child objects. The hero speaks for the player and the other character
    /// shows the companion.
    /// </summary>
    HeroCharacterObject _charHero;
    CustomerCharacterObject _charOther;
    /// <summary>
    /// Set in Awake and read by OnEnable to choose a royal or an ordinary scene. It is also the key
    /// for every affinity call. It is null when no companion is stored, and OnDisable clears it
    /// again.
    /// </summary>
    string _companionId;
    /// <summary>
    /// Looked up only when the id is non-null. It supplies the sprite, the name used in reward
    /// messages and the hero class used for gifts.
    /// </summary>
    CharacterData _companionData;

    public CutsceneController() {
    }

    void Awake () {
        // Both children must exist under these exact names, or GetComponent runs on a null
        // Transform and Awake throws. Unity runs Awake before OnEnable, so these fields are ready
        // when a scene is chosen.
        _charHero = transform.Find("SelfGraphic").GetComponent<HeroCharacterObject>();
        _charOther = transform.Find("GenericCustomer").GetComponent<CustomerCharacterObject>();
        _companionId = PlayerGlobals.Instance.GetCutsceneCompanionId();
        if (_companionId != null) {
            _companionData = DataGlobals.Instance.GetCharacterDataById(_companionId);
        }
    }

    // Use this for initialization
    void Start () {
        GuiGlobals.Instance.PlayMusic(Constants.Music.LOL);
        // The hero's look comes entirely from the four stored player appearance settings.
        _charHero.SetGraphicManually(PlayerGlobals.Instance.GetSelfHair(), PlayerGlobals.Instance.GetSelfHairColor(), PlayerGlobals.Instance.GetSelfClothing(), PlayerGlobals.Instance.GetSelfSkin());
        // Without data the companion body is hidden, so a scene with no companion shows only the
        // hero.
        if (_companionData != null) {
            _charOther.GetComponent<tk2dSprite>().SetSprite(_companionData.sprite);
            _charOther.gameObject.SetActive(true);
        } else {
            _charOther.gameObject.SetActive(false);
        }
        GuiGlobals.Instance.ShowOverlayUI(false);
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Picks one scene per enable. For king00 or queen00, when none of the four quest conditions
    /// match, no coroutine starts and nothing here destroys the object.
    /// </summary>
    void OnEnable() {
        bool openingCutscene = false;
        // The two royal ids get story scenes. Every other id gets the ordinary hangout below.
        if (_companionId == "queen00" || _companionId == "king00") {
            // The checks are ordered by story progress. The king's intro runs once Unlock_King is
            // set and before crystal info is known. The ending runs once the fourth crystal is
            // obtained. The queen's intro runs only after the king's quest is finished, her ending (the
            // credits) once ten affinity crystals are held.
            if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_King)) {
                StartCoroutine(_DisplayKingsMessage());
            } else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_4)) {
                StartCoroutine(_DisplayKingsEnding());
            } else if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info)) {
                StartCoroutine(_DisplayQueensMessage());
            } else if (!PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest) && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info) && PlayerGlobals.Instance.GetStoredItemQuantity("affinity_crystal00") >= 10) {
                StartCoroutine(_DisplayQueensEnding());
            }
        } else {
            string msg = string.Empty;
            // Day % 7 gives the weekday index 0–6 that GetDayName expects. For example, day 15
            // gives 1.
            int dayToday = PlayerGlobals.Instance.GetGameTime().Day % 7;
            // On a weekday, once the cave is unlocked, the companion trains instead of chatting.
            // msg stays empty, so _DisplayMessage skips its opening overlay.
            if (Constants.GetDayName(dayToday) != "Sat" && Constants.GetDayName(dayToday) != "Sun" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave)) {
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP2);
            } else {
                // Tiers are tested from the top down, and the first match wins. For example, 8.5
                // fails the 10 and 9 tests and matches 8, giving "great conversation" with CHIRP2.
                // A value of 1.5 matches nothing and keeps the default silence line with WIND.
                float affPt = PlayerGlobals.Instance.GetAffinityPoints(_companionId);
                msg = "Awkward Silence ensued...";
                if (affPt >= 10f) {
                    msg = "You had the best time ever!";
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FOREST);
                } else if (affPt >= 9f) {
                    msg = "You had a deep and meaningful conversation";
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.FOREST);
                } else if (affPt >= 8f) {
                    msg = "You had a great conversation";
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP2);
                } else if (affPt >= 6f) {
                    msg = "You had an enjoyable enough time";
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP2);
                } else if (affPt >= 4f) {
                    msg = "It was a nice enough day";
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WIND);
                } else if (affPt >= 2f) {
                    msg = "You talked about the weather..";
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WIND);
                } else {
                    GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.WIND);
                }
            }
            // Every ordinary visit, whatever tier was chosen, runs _DisplayMessage, and on this
            // path only that coroutine destroys the object.
            StartCoroutine(_DisplayMessage(msg));
        }
    }
		
    /// <summary>
    /// Plays an ordinary hangout, hands out exactly one kind of result, adds popularity, then
    /// destroys the object.
    /// </summary>
    IEnumerator _DisplayMessage(string msg) {
        // An empty msg marks the training case, which skips both the first second and the overlay.
        if (msg != string.Empty) {
            yield return new WaitForSeconds(1f);
            GuiGlobals.Instance.ShowMessageOverlay(msg, true);
        }
        // Affinity is read once here and drives the branch choice below. The weekend affinity band
        // reads it again.
        float affPt = PlayerGlobals.Instance.GetAffinityPoints(_companionId);
        yield return new WaitForSeconds(1f);
        List<string> banter = new List<string>();
        bool wasQuest = false;
        int dayToday = PlayerGlobals.Instance.GetGameTime().Day % 7;
        // The branches are exclusive and checked in order: first crystal hint, league sign-up,
        // training, then banter by affinity. For example, affinity 7 with crystal info known and
        // crystal 1 still locked takes this first branch, even though it also meets the sign-up
        // threshold.
        if (affPt >= 2f && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_1)) {
            // The dialogue and wasQuest both depend on Unlock returning true. If it returns false,
            // this branch shows nothing and the later else-ifs are not tried.
            if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_1)) {
                wasQuest = true;
                _charOther.ShowText("Crystals? Try the cave by the desert, I'll give you directions", 3f);
                _charOther.ForceShowEmotion(Constants.Emotions.Cool);
                yield return new WaitForSeconds(2.5f);
                _charHero.ShowText("Thanks!", 3f);
                _charHero.ForceShowEmotion(Constants.Emotions.Happy);
                // Unlocking the cave here means the closing-pause test below sees it set. On a
                // weekday this visit therefore waits 1.75 s instead of 4 s.
                PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_cave);
            }
        } else if (affPt >= 6f && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info)) {
            if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.affinity_crystal_info)) {
                wasQuest = true;
                _charOther.ShowText("Ooh, Yellow Crystals? Those are challenging to get!", 3.5f);
                _charOther.ForceShowEmotion(Constants.Emotions.Nerd);
                yield return new WaitForSeconds(3.5f);
                _charOther.ShowText("The Merchant Guild gives them as a prize to promote town activity", 3.5f);
                yield return new WaitForSeconds(3.5f);
                _charOther.ShowText("They send you a choice of missions you need to complete in 6 days", 3.5f);
                yield return new WaitForSeconds(3.5f);
                GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.DEFEAT);
                _charOther.ShowText("If you fail...you will perish o_O", 2.5f);
                yield return new WaitForSeconds(0.5f);
                _charHero.ForceShowEmotion(Constants.Emotions.Shock);
                yield return new WaitForSeconds(3.5f);
                _charOther.ShowText("Just kidding! Did you wanna sign up?", 2f);
                yield return new WaitForSeconds(3.5f);
                _charHero.ShowText("K", 2f);
                yield return new WaitForSeconds(3f);
            }
        } else if (Constants.GetDayName(dayToday) != "Sat" && Constants.GetDayName(dayToday) != "Sun" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave)) {
            yield return new WaitForSeconds(0.5f);
            _charHero.ShowText("Train Train Train", 3f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
            yield return new WaitForSeconds(0.5f);
            _charOther.ShowText("Gains Gains Gains", 3f);
            _charOther.ForceShowEmotion(Constants.Emotions.Cool);
        } else if (affPt < 5f) {
            // Both banter lists are read at indexes 0 and 1, so each must hold at least two lines:
            // the hero's first, then the companion's.
            banter = DataGlobals.Instance.GetAwkwardBanter();
            _charHero.ShowText(banter[0], 3f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
            yield return new WaitForSeconds(1f);
            _charOther.ShowText(banter[1], 3f);
            _charOther.ForceShowEmotion(Constants.Emotions.Shady);
        } else {
            banter = DataGlobals.Instance.GetNonAwkwardBanter();
            _charHero.ShowText(banter[0], 3f);
            _charHero.ForceShowEmotion(Constants.Emotions.Blush);
            yield return new WaitForSeconds(1.5f);
            _charOther.ShowText(banter[1], 3f);
            _charOther.ForceShowEmotion(Constants.Emotions.Wink);
        }
        // This is the same weekday-and-cave test as the training branch. Training scenes get the
        // shorter closing pause.
        if (Constants.GetDayName(dayToday) != "Sat" && Constants.GetDayName(dayToday) != "Sun" && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave)) {
            yield return new WaitForSeconds(1.75f);
        } else {
            yield return new WaitForSeconds(4f);
        }
        // Clears the message overlay before returning to the map.
        GuiGlobals.Instance.ShowMessageOverlay(string.Empty, false);
        GuiGlobals.Instance.ShowWorldMap();
        // Results are exclusive. A quest scene gets at most one tutorial overlay plus
        // CutscenePointGame. Otherwise weekdays level the companion and weekends roll a random
        // reward.
        if (wasQuest) {
            GuiGlobals.Instance.ShowWorldMap();
            // The cave tutorial needs tutorials switched on, the cave open and the first crystal
            // not yet obtained. Each tutorial is marked complete right after it is shown, so it
            // appears only once.
            if (!PlayerGlobals.Instance.HasSeenTutorial("cave_friend_tutorial") && GuiGlobals.Instance.IsTutorialOn() && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.unlock_cave) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.obtain_crystal_1)) {
                GuiGlobals.Instance.ShowMessageOverlay("Um..okay. That cave looks hard, bro. Like..REALLY hard. Good thing you have friends, amirite?! If they have an [ffcc00]affinity of at least 3[-], maybe they'll help you out! You'll have to [B7FFC1]pay for their training[-] though...", true, null, true);
                PlayerGlobals.Instance.CompleteTutorial("cave_friend_tutorial");
            } else if (!PlayerGlobals.Instance.HasSeenTutorial("affinity_crystal_tutorial") && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.affinity_crystal_info) && !PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest)) {
                GuiGlobals.Instance.ShowMessageOverlay("Congratulations, you've signed up for the [ffcc00]Affinity League[-]! Your missions will start [B7FFC1]next Monday[-] and you need to complete enough to obtain [ffcc00]10 Yellow Crystals[-]. You got this!", true, null, true);
                PlayerGlobals.Instance.CompleteTutorial("affinity_crystal_tutorial");
            }
            PlayerGlobals.Instance.CutscenePointGame();
        } else if (Constants.GetDayName(dayToday) != "Sat" && Constants.GetDayName(dayToday) != "Sun") {
            yield return new WaitForSeconds(0.5f);
            // Non-quest weekday visits always level the companion by one. The message reads
            // _companionData, so the lookup in Awake must have found data.
            PlayerGlobals.Instance.LevelUpCompanion(_companionId, 1);
            GuiGlobals.Instance.ShowSimpleMessage(string.Format("[E68F8F]{0}[-] LEVELED UP!", _companionData.name));
        } else {
            // Integer Random.Range excludes its upper bound, so randChance runs 0–99. The bands
            // are 81–99 gift, 61–80 EXP, 41–60 affinity, 21–40 drop and 0–20 popularity. When a
            // band's extra condition fails, the roll drops to the next test down. For example, 90
            // with no giftable item tries EXP next.
            int randChance = Random.Range(0, 100);
            string tmpItem = PlayerGlobals.Instance.GetGiftableItem(_companionData.hero_class);
            if (randChance > 80 &&  tmpItem != null) {
                // The gift count is 1–4, because the upper bound is excluded.
                int roll = Random.Range(1, 5);
                if (PlayerGlobals.Instance.AddItemToStorage(tmpItem, roll)) {
                    GuiGlobals.Instance.ShowSimpleMessage(string.Format("[E68F8F]{0}[-] gave you x[B8FFC1]{1}[-] [E68F8F]{2}[-]!", _companionData.name, roll, DataGlobals.Instance.GetEquipmentById(tmpItem).name));
                }
            } else if (randChance > 60 && PlayerGlobals.Instance.GetCharacterLevel() < 30) {
                // The value returned by IncreaseRandomExp is shown as the stat that gained EXP.
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("Hanging out with [E68F8F]{0}[-] gave you EXP in [B8FFC1]{1}[-]!", _companionData.name, PlayerGlobals.Instance.IncreaseRandomExp(1)));
            } else if (randChance > 40 && PlayerGlobals.Instance.GetAffinityPoints(_companionId) < 10) {
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("Your affinity with [E68F8F]{0}[-] grew even stronger!", _companionData.name));
                PlayerGlobals.Instance.AddAffinityPoints(_companionId, 1);
            } else if (randChance > 20) {
                string tmpDrop = PlayerGlobals.Instance.GetRandomDroppable();
                // The drop count is 1–9.
                int roll = Random.Range(1, 10);
                if (PlayerGlobals.Instance.AddItemToStorage(tmpDrop, roll)) {
                    GuiGlobals.Instance.ShowSimpleMessage(string.Format("[E68F8F]{0}[-] gave you x[B8FFC1]{1}[-] [E68F8F]{2}[-]!", _companionData.name, roll, DataGlobals.Instance.GetEquipmentById(tmpDrop).name));
                } else {
                    GuiGlobals.Instance.ShowSimpleMessage(string.Format("Your affinity with [E68F8F]{0}[-] increased a little bit", _companionData.name));
                }
            } else {
                GuiGlobals.Instance.ShowSimpleMessage(string.Format("The time you spent with [E68F8F]{0}[-] gave you a popularity boost!", _companionData.name));
                PlayerGlobals.Instance.AddPopularityPoints(3);
            }
        }
        // Every ordinary visit ends with 2 popularity. This comes on top of the 3 from the lowest
        // band.
        PlayerGlobals.Instance.AddPopularityPoints(2);
        // Destroying the object runs OnDisable, which adds the visit's affinity point and clears
        // the companion id.
        Destroy (this.gameObject);
    }

    /// <summary>
    /// The king's story intro. Only a true result from Unlock(unlock_crystal_info) moves the game
    /// to chapter 2, shows the hint and calls CutscenePointGame. The object is destroyed either
    /// way.
    /// </summary>
    IEnumerator _DisplayKingsMessage() {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!", true);
        yield return new WaitForSeconds(0.5f);
        _charHero.ShowText("Hello, are you ok?", 1f);
        _charHero.ForceShowEmotion(Constants.Emotions.Shady);
        yield return new WaitForSeconds(2f);
        _charHero.ForceHideText(3f);
        _charOther.ShowText("My name is King Planet and my kingdom is in trouble", 2.5f);
        _charOther.ForceShowEmotion(Constants.Emotions.Sad);
        yield return new WaitForSeconds(2.5f);
        _charOther.ShowText("I need to find the Four Epic Crystals of Earth, Fire, Wind, and Water", 2.5f);
        yield return new WaitForSeconds(2.5f);
        _charOther.ShowText("I need to find the Four Epic Crystals of Earth, Fire, Wind, and Water", 2.5f);
        yield return new WaitForSeconds(2.5f);
        _charOther.ShowText("I heard the villagers know how to find them but I need to be close friends", 2.5f);
        yield return new WaitForSeconds(3f);
        _charOther.ShowText("Can you help me?", 2f);
        _charOther.ShowEmotion(Constants.Emotions.Sad);
        yield return new WaitForSeconds(3f);
        _charHero.ShowText("K", 1.5f);
        _charHero.ShowEmotion(Constants.Emotions.Nerd);
        yield return new WaitForSeconds(4f);
        // Setting crystal info also stops OnEnable's first royal branch from matching again.
        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_crystal_info)) {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("The King has asked your help in obtaining [B7FFC1]Crystals of Earth, Fire, Wind, & Water[-]\nTalk to heroes in the park with [ffcc00]Affinity Points of 2[-] or more to obtain info!", true, null, true);
            PlayerGlobals.Instance.GoToChapter(2);
            PlayerGlobals.Instance.CutscenePointGame();
        }
        Destroy (this.gameObject);
    }

    /// <summary>
    /// The king's ending. The object is removed whether or not the quest unlock succeeds.
    /// </summary>
    IEnumerator _DisplayKingsEnding() {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!", true);
        yield return new WaitForSeconds(0.5f);
        // The four removals run in order, and && stops at the first one that returns false. The
        // hand-over line appears only if all four succeed, but the rest of the scene plays
        // regardless.
        if (PlayerGlobals.Instance.RemoveItemFromStorage("earth_crystal00", 1) && 
            PlayerGlobals.Instance.RemoveItemFromStorage("fire_crystal00", 1) && 
            PlayerGlobals.Instance.RemoveItemFromStorage("wind_crystal00", 1) && 
            PlayerGlobals.Instance.RemoveItemFromStorage("water_crystal00", 1)) {
            _charHero.ShowText("Here are the crystals", 2f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
        }
        yield return new WaitForSeconds(4f);
        _charOther.ShowText("Yay, thank you! Our kingdom is no longer doomed!", 3f);
        _charOther.ForceShowEmotion(Constants.Emotions.Happy);
        yield return new WaitForSeconds(3.5f);
        _charOther.ShowText("Feel free to come visit Pixel Isle whenever you want to!", 3f);
        yield return new WaitForSeconds(6f);
        _charHero.ShowText("K", 1.5f);
        _charHero.ForceShowEmotion(Constants.Emotions.Cool);
        yield return new WaitForSeconds(6f);
        // Finishing the king's quest opens Pixel Isle and adds 9 affinity. It is also the flag
        // OnEnable needs before the queen's intro can run.
        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.finish_kings_quest)) {
            PlayerGlobals.Instance.Unlock(Constants.UnlockId.Unlock_Pixel_Isle_Area);
            GuiGlobals.Instance.ShowWorldMap();
            PlayerGlobals.Instance.AddAffinityPoints(_companionId, 9);
            PlayerGlobals.Instance.CutscenePointGame();
        }
        Destroy (this.gameObject);
    }

    /// <summary>
    /// The queen's story intro. Only a true result from Unlock moves the game to chapter 3 and
    /// calls CutscenePointGame.
    /// </summary>
    IEnumerator _DisplayQueensMessage() {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!", true);
        yield return new WaitForSeconds(0.5f);
        _charHero.ShowText("Hello, are you ok?", 1f);
        _charHero.ForceShowEmotion(Constants.Emotions.Shady);
        yield return new WaitForSeconds(1.5f);
        _charOther.ShowText("I am Queen Jellibean. I was on a trip but my spaceship broke down", 3.5f);
        yield return new WaitForSeconds(3.5f);
        _charOther.ShowText("I need to find 10 Yellow Crystals to fix it!", 3.5f);
        _charOther.ShowEmotion(Constants.Emotions.Sad);
        yield return new WaitForSeconds(3.5f);
        _charOther.ShowText("Please help me for nothing tangible in return", 2.5f);
        yield return new WaitForSeconds(6f);
        _charHero.ShowText("K", 1.5f);
        _charHero.ShowEmotion(Constants.Emotions.Nerd);
        yield return new WaitForSeconds(4f);
        // unlock_spaceship_info stops OnEnable from repeating this scene. It is also required by
        // the league sign-up branch in _DisplayMessage.
        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.unlock_spaceship_info)) {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("The Queen asked for help in obtaining [B7FFC1]10 Yellow Crystals[-]! But how to get them?\nTalk to heroes in the park with [ffcc00]6 Affinity[-] or more to obtain info!", true, null, true);
            PlayerGlobals.Instance.GoToChapter(3);
            PlayerGlobals.Instance.CutscenePointGame();
        }
        Destroy (this.gameObject);
    }

    /// <summary>
    /// The queen's ending, which closes with a message overlay.
    /// </summary>
    IEnumerator _DisplayQueensEnding() {
        GuiGlobals.Instance.ShowMessageOverlay("There is someone here!", true);
        yield return new WaitForSeconds(0.5f);
        // OnEnable starts this scene only when at least ten crystals are held, and this single
        // call removes all ten.
        if (PlayerGlobals.Instance.RemoveItemFromStorage("affinity_crystal00", 10)) {
            _charHero.ShowText("Here are the crystals", 2f);
            _charHero.ForceShowEmotion(Constants.Emotions.Nerd);
        }
        yield return new WaitForSeconds(4f);
        _charOther.ShowText("Yay, thank you! Now I can fix my spaceship!", 3f);
        yield return new WaitForSeconds(4f);
        _charOther.ShowText("When I am able to return home please come visit!", 3f);
        _charOther.ForceShowEmotion(Constants.Emotions.Blush);
        yield return new WaitForSeconds(6f);
        _charHero.ShowText("K", 1.5f);
        _charHero.ShowEmotion(Constants.Emotions.Cool);
        yield return new WaitForSeconds(6f);
        // finish_queens_quest stops OnEnable from picking this ending again.
        if (PlayerGlobals.Instance.Unlock(Constants.UnlockId.finish_queens_quest)) {
            GuiGlobals.Instance.ShowWorldMap();
            GuiGlobals.Instance.ShowMessageOverlay("You helped out the Queen! Yay!", true, null, true);
            PlayerGlobals.Instance.AddAffinityPoints(_companionId, 9);
            PlayerGlobals.Instance.CutscenePointGame();
        }
        Destroy (this.gameObject);
    }

    /// <summary>
    /// Runs when any coroutine here destroys the object. Royals get no visit point here, since
    /// their endings add 9 directly.
    /// </summary>
    void OnDisable() {
        if (_companionId != "king00" && _companionId != "queen00") {
            PlayerGlobals.Instance.AddAffinityPoints(_companionId, 1);
        }
        // Clears the stored companion so that later scenes read no leftover id. The local copies
        // are dropped too.
        PlayerGlobals.Instance.ResetCompanionId();
        _companionId = null;
        _companionData = null;
    }
}
