using UnityEngine;

/// <summary>On "MenuGlobals": the player card drop-down (child "PlayerDropDown").</summary>
public class PlayerDropDownController : MonoBehaviour
{
	public void HideDropDown()
	{
		transform.Find("PlayerDropDown").gameObject.SetActive(false);
	}
}
