/*
 * Builds one character definition from text fields, passing the shared item fields to BaseItemData
 * and turning the category, class, gender and age strings into Constants enums. The world,
 * preferences, likes, skills and gifts go into protected fields, with the lists split on ';'. Only
 * the world, the liked items and a sell skill taken from the skills have getters.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterData : BaseItemData {

    public string face_sprite;
    public string animator;
    public string conversation;

    public Constants.CharacterType type;
    public Constants.Gender gender;
    public Constants.AgeGroup age_group;
    public Constants.HeroClass hero_class;

    protected string _world;
    protected List<string> _preferences;
    protected List<string> _likes;
    protected List<string> _skills; // toolmaking, alchemy, capturing, magic, hunting, healing, bartending, gathering, sewing, cooking, jewelcrafting
    protected List<string> _gifts;
    protected string _sellSkill;

    public CharacterData(string category, string hero_class, string gender, string age_group, string sprite, string animator, string face_sprite, string name, string desc, int cost, string unlock,
         string world, string conversation, string preferences, string likes, string skills, string gifts)
         : base(category, sprite, name, desc, cost, unlock)
    {

        type = Constants.GetCharacterTypeEnum(category);
        // The comparison ignores case, so "Male" or "MALE" give 0, and every other string,
        // including "female" or a misspelling, gives 1.
        this.gender = (Constants.Gender)(gender.ToLower() == "male" ? 0 : 1);
        this.age_group = Constants.GetAgeGroupEnum(age_group);
        this.hero_class = Constants.GetHeroClassEnum(hero_class);

        this.face_sprite = face_sprite;
        this.animator = animator;
        this.conversation = conversation;

        _world = world;
        _preferences = HelperGlobals.Instance.ParseList(preferences, ';');
        _likes = HelperGlobals.Instance.ParseList(likes, ';');
        _gifts = HelperGlobals.Instance.ParseList(gifts, ';');

        _skills = HelperGlobals.Instance.ParseList(skills, ';');
        // Keeps the first skill that contains "_sell_skill", so in "cooking;bakery_sell_skill" it
        // picks the second entry, and with no match _sellSkill stays null.
        foreach(string s in _skills) {
            if (s.Contains("_sell_skill")) {
                _sellSkill = s;
                break;
            }
        }

    }

    public string GetSellSkill()
    {
        return _sellSkill;
    }

    public string GetWorld()
    {
        return _world;
    }

    public List<string> GetLikedItems()
    {
        return _likes;
    }

}
