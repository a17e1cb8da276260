using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A sub card of the match: the bench player it brings on. A tap chooses it (or drops the choice) for a
/// tap on a player of the pitch (PitchCardController).
/// </summary>
public class SubCardController : MonoBehaviour, IPointerUpHandler {

	public int shirt;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnPointerUp(PointerEventData data)
	{
		GameObject.Find("PitchRaycastZone").GetComponent<PitchCardController>().ChooseSub(this);
	}
}
