/*
 * One hand slot. A release toggles its ability as the pending choice on the PitchCardController,
 * first cancelling any pending substitute. Choosing a different ability deselects the previous
 * source, so only one stays chosen. Each frame the power card controller reports the team's power
 * so the slot can grey out while unaffordable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PowerCardElement : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public int slotIndex;
    public PlayerAbility ability;

    PowerCardController controller;
    PitchCardController pitchCardController;
    /// <summary>
    /// Starts true, so the Available animation fires only after the card has been shown
    /// unaffordable.
    /// </summary>
    bool available = true;

    // Use this for initialization
    void Start () {
        // Assumes the parent holds the PowerCardController and that a PitchRaycastZone object
        // exists.
        controller = transform.parent.GetComponent<PowerCardController>();
        pitchCardController = GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>();
    }
	
	public void OnPointerDown(PointerEventData data)
    {

    }

    public void OnPointerUp(PointerEventData data)
    {
        if (pitchCardController.SubSet()) {
            pitchCardController.GetSubSource().transform.GetComponent<Animator>().SetTrigger("Deselect");
            pitchCardController.ClearSub();
        }

        if (pitchCardController.AbilitySet())
        {

            // Tapping the ability that is already chosen cancels it.
            if(pitchCardController.SameAbilitySelected(ability))
            {
                transform.GetChild(0).GetComponent<Animator>().SetTrigger("Deselect");
                pitchCardController.ClearAbility();
            } else
            {
                pitchCardController.GetAbilitySource().transform.GetChild(0).GetComponent<Animator>().SetTrigger("Deselect");
                pitchCardController.ClearAbility();

                transform.GetChild(0).GetComponent<Animator>().SetTrigger("Select");
                pitchCardController.SetAbility(ability, slotIndex, this);
            }



        }   else
        {
            transform.GetChild(0).GetComponent<Animator>().SetTrigger("Select");
            pitchCardController.SetAbility(ability, slotIndex, this);
        }     
    }

    public void UpdateCooldownTimer(float currentPower)
    {

        int abilityCost = ability.GetAbilityCost();
        Transform background = transform.GetChild(0);

        if(abilityCost <= currentPower)
        {
            // The trigger fires once per change from unaffordable to affordable, not every frame.
            if (!available)
            {
                background.GetComponent<Animator>().SetTrigger("Available");
                available = true;
               
            }
            background.Find("CooldownGreyTimer").GetComponent<Image>().enabled = false;
            background.Find("CooldownGreyLayer").GetComponent<Image>().enabled = false;


        } else
        {
            available = false;
            background.Find("CooldownGreyTimer").GetComponent<Image>().enabled = true;
            background.Find("CooldownGreyLayer").GetComponent<Image>().enabled = true;
            
            // The grey fill shows how much power is still missing: power 3 against cost 4 gives 1
            // - 0.75 = 0.25.
            background.Find("CooldownGreyTimer").GetComponent<Image>().fillAmount = 1-(currentPower / (float)abilityCost);
        }
    }
}
