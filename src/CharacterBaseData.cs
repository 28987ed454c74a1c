/// <summary>
/// Holds one character's editable state in public fields: appearance ids, equipped weapon and
/// armor, equipment bonus totals, belt size, eleven skill levels, three preference strings, point
/// counters and the ids of active pets and companions. The constructor sets nothing, so the strings
/// and both lists stay null and the numbers stay zero until Reset runs. Reset gives a random male
/// name and fixed default appearance ids, and clears everything else.
/// </summary>
public class CharacterBaseData
{
    public string name;
    public char gender;

    public string skinId;
    public string hairId;
    public string hairColorId;
    public string clothingId;

    //equipment
    public string weaponId;
    public string armorId;

    //equipment bonus
    public int str_bonus;
    public int def_bonus;
    public int charm_bonus;
    public int gold_bonus;

    //additional
    public int belt_size;

    //skills
    public int toolmaking;
    public int alchemy;
    public int capturing;
    public int magic;
    public int hunting;
    public int healing;
    public int bartending;
    public int gathering;
    public int sewing;
    public int cooking;
    public int jewelcrafting;

    public string pref_dream;
    public string pref_value;
    public string pref_pet;

    public int fortunePoints;
    public int explorationPoints;
    public int popularityPoints;

    public System.Collections.Generic.List<string> activePets;
    public System.Collections.Generic.List<string> activeCompanions;

    public CharacterBaseData()
    {

    }

    public void Reset()
    {
        // The name is drawn for 'm' to match the gender set on the next line, so changing one
        // default means changing the other.
        name = HelperGlobals.Instance.GetRandomName('m');
        gender = 'm';

        skinId = "Skin_Fair00_00";
        hairId = "Self_Hair_M_00";
        hairColorId = "734d46";
        clothingId = "Self_Clothing_U_00";

        weaponId = null;
        armorId = null;

        str_bonus = 0;
        def_bonus = 0;
        charm_bonus = 0;
        gold_bonus = 0;

        belt_size = 0;

        // New lists replace the old ones, so a list reference held elsewhere keeps its old
        // contents after Reset.
        activePets = new System.Collections.Generic.List<string>();
        activeCompanions = new System.Collections.Generic.List<string>();

        toolmaking = 0;
        alchemy = 0;
        capturing = 0;
        magic = 0;
        hunting = 0;
        healing = 0;
        bartending = 0;
        gathering = 0;
        sewing = 0;
        cooking = 0;
        jewelcrafting = 0;

        fortunePoints = 0;
        explorationPoints = 0;
        popularityPoints = 0;

        pref_dream = null;
        pref_value = null;
        pref_pet = null;
    }

}
