using UnityEngine;

/// <summary>On a legacy boost card (power or player card) in a pack slot of the match: the card it is.</summary>
public class BoostCardController : MonoBehaviour
{
	public int cardID;
	public string cardName;
	public int playerID;
}
