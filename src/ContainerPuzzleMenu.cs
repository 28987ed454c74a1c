/*
 * Fills the puzzle screen's pet-power buttons from the player's active pets. _OnAwake collects the
 * buttons PetPower1 through PetPower4 and wires each click to AddAllTypeToStash, passing the
 * button itself. SetPuzzlePetButtons then spawns one pet per active pet id, binds it to the button
 * at the same position and returns the spawned pets. Each button works once per setup, and all
 * four are hidden on close.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerPuzzleMenu : BaseWindow
{
    public PetScript m_PetTemplate;
    protected List<ButtonPetUse> m_PetButtons;

    public override void _OnAwake()
    {
        m_PetButtons = new List<ButtonPetUse>();
        
        for (int i = 0; i < 4; i++ )
        {
            string powerName = "PetPower" + ( i + 1 );
            ButtonPetUse thisPower = transform.Find( powerName ).GetComponent<ButtonPetUse>();
            
            EventDelegate non;
            // The delegate finds the method by this name string, so renaming AddAllTypeToStash
            // breaks the binding; parameters[0] carries the clicked button.
            non = new EventDelegate( this, "AddAllTypeToStash" );
            non.parameters[0].value = thisPower;
            thisPower.onClick.Add( non );                  
            m_PetButtons.Add( thisPower );
        }
    }

    public override void _OnStart()
    {
        base._OnStart();        
    }

    void OnUpdate()
    {
    }  
    protected void AddAllTypeToStash(ButtonPetUse buttonObject)
    {
        InventoryScript.Instance.AddAllTypeToStash(buttonObject.thisPower);
        // The button is disabled after one use; SetPuzzlePetButtons enables it again.
        buttonObject.isEnabled = false;
        buttonObject.thisPet.UsePet();         
    }

    public List<PetScript> SetPuzzlePetButtons()
	{
        List<PetScript> petList = new List<PetScript>();
        int numActive = 0;
        string name;
        PetData petData;
        PetScript pet;
        ButtonPetUse petButtonObj;

        List<string> activePets = PlayerGlobals.Instance.GetActivePets();

        //grab the powers of the pets currently equipped
        foreach (string petId in activePets)
        {
            // Pets are spawned left of the origin in 50-unit steps: the first at x = -100 and the
            // third at x = -200.
            pet = Instantiate(m_PetTemplate, new Vector3(-100 - (numActive * 50), 0f, 0f), Quaternion.identity) as PetScript;
            petData = DataGlobals.Instance.GetPetDataById(petId);
            name = "PetPower" + (numActive + 1);
            petButtonObj = transform.Find(name).GetComponent<ButtonPetUse>();
            petButtonObj.thisPet = pet;
            petButtonObj.thisPower = petData.power;
            petButtonObj.isEnabled = true;
            petButtonObj.gameObject.SetActive(true);
            petButtonObj.transform.Find("Label").GetComponent<UILabel>().text = string.Format("Use {0}\nPower: {1}", petData.name, petData.power);
            petButtonObj.transform.Find("Sprite").GetComponent<UISprite>().spriteName = petData.category;
            // Pet and button refer to each other, so either side can reach the other.
            pet._thisButton = petButtonObj;
            pet.SetPower(petButtonObj.thisPower);
            pet.SetCooldown(petData.cooldown);
            petList.Add(pet);

            numActive++;
        }

        return petList;
	}

    public override void _OnOpen()
    {        
        base._OnOpen();
    }

    public override void _OnClose()
    {
        // Hides all four buttons, including any never filled; SetPuzzlePetButtons reactivates the
        // ones it assigns.
        foreach ( ButtonPetUse item in m_PetButtons )
        {
            item.gameObject.SetActive( false );
        }
        base._OnClose();
    }
} // End Class
