/*
 * Tracks whether a card's opening animation is running. Finishing clears the flag and starts the
 * ParticlesFireflies child effect; a card flagged new also starts two more child effects.
 */
using UnityEngine;

public class SkipCardAnimation : MonoBehaviour {

    public bool playingAnimation;
    public bool newCard;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void DoneAnimatingOpening()
    {
        playingAnimation = false;
        transform.Find("ParticlesFireflies").GetComponent<ParticleSystem>().Play();

        if (newCard)
        {
            transform.Find("ParticlesNewCard2").GetComponent<ParticleSystem>().Play();
            transform.Find("ParticlesNewCard3").GetComponent<ParticleSystem>().Play();
        }
    }

    public void StartAnimatingOpening()
    {
        playingAnimation = true;
    }
}
