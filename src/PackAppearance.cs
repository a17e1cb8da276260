/*
 * Sets the pack model's material to match a pack level; the materials are assigned in the editor,
 * and the frame and mouse callbacks do nothing.
 */
using UnityEngine;

public class PackAppearance : MonoBehaviour {

    public Material freePackMat;
    public Material goalPackMat;
    public Material bronzePackMat;
    public Material silverPackMat;
    public Material goldPackMat;
    public Material platinumPackMat;
    public Material diamondPackMat;
    public Material leaguePackMat;


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnMouseUp()
    {
    }

    public void LoadPackMaterial(int packLevel)
    {
        Material packMat;
        // Levels 1 to 7 and 10 have their own material; any other value, such as 0, 8 or 9, falls
        // back to the free pack material.
        switch (packLevel)
        {
            case 1:
                    packMat = freePackMat;
                break;
            case 2:
                    packMat = goalPackMat;
                break;
            case 3:
                    packMat = bronzePackMat;
                    break;
            case 4:
                    packMat = silverPackMat;
                    break;
            case 5:
                    packMat = goldPackMat;
                break;
            case 6:
                    packMat = platinumPackMat;
                break;
            case 7:
                    packMat = diamondPackMat;
                break;
            case 10:
                    packMat = leaguePackMat;
                break;
            default:
                    packMat = freePackMat;
                break;
        }

        // Needs a SkinnedMeshRenderer on the same object.
        GetComponent<SkinnedMeshRenderer>().material = packMat;
    }
}
