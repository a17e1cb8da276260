/*
 * Handles the end of a pack-opening animation: reports completion to the GameManager object, hides
 * itself, and can start burst effects on sibling objects.
 */
using UnityEngine;

public class PackOpeningController : MonoBehaviour {

    public bool initialPack;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PackOpenCompleted()
    {
        //some callback functions

        if (initialPack)
        {
            // The flag picks which GameManager call reports the finished pack; in both branches
            // the manager is found by name.
            GameObject gameManager = GameObject.Find("GameManager");
            gameManager.GetComponent<GameManager>().openInitialPack(true);
        }
        else
        {
            GameObject gameManager = GameObject.Find("GameManager");
            gameManager.GetComponent<GameManager>().openPack(true);
        }



        gameObject.SetActive(false);
    }

    /// <summary>
    /// Assumes the parent's children at indices 1 to 4 each carry a ParticleSystem.
    /// </summary>
    public void PlayParticleExplosion()
    {
        //play particle system
        transform.parent.GetChild(1).GetComponent<ParticleSystem>().Play();
        transform.parent.GetChild(2).GetComponent<ParticleSystem>().Play();
        transform.parent.GetChild(3).GetComponent<ParticleSystem>().Play();
        transform.parent.GetChild(4).GetComponent<ParticleSystem>().Play();
    }
}
