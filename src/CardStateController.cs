/*
 * Keeps a list of card objects that AddCardToList appends to; the list is created in Start, so
 * adding before Start has run finds no list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardStateController : MonoBehaviour {


    private List<GameObject> cardsReady;

    private const int IDLE_STATE = 0;
    private const int HELD_STATE = 1;
    private const int WAITING_STATE = 2;

    private GameObject cardBeingPlaced;
    // Use this for initialization
    void Start () {
        cardsReady = new List<GameObject>();
    }

    public void AddCardToList(GameObject newCard)
    {
        cardsReady.Add(newCard);
    }
}
