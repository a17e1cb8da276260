using UnityEngine;
using UnityEngine.UI;

/// <summary>On "CardTemplate-Background": the card's background by card type (Resources "card-type-&lt;type&gt;").</summary>
public class CardImageController : MonoBehaviour
{
	public void LoadCardTypeImage(int cardType)
	{
		GetComponent<Image>().sprite = Resources.Load<Sprite>("card-type-" + cardType);
	}
}
