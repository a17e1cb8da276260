using UnityEngine;

/// <summary>
/// Component with empty Start and Update methods; it has no behaviour of its own.
/// </summary>
public class SubCardController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
