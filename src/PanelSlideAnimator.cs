using System.Collections;
using UnityEngine;

/// <summary>
/// Slides a panel in from the right edge of the screen to where it sits.
/// </summary>
public class PanelSlideAnimator : MonoBehaviour
{
    const float SLIDE_SECONDS = 0.4f;
    bool homeKnown;
    Vector3 home;

    public void StartAnimation()
    {
        if (!homeKnown)
        {
            home = transform.localPosition;
            homeKnown = true;
        }
        StopAllCoroutines();
        // A hidden panel cannot run the slide; it stays where it sits.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(Slide());
        }
    }

    IEnumerator Slide()
    {
        Vector3 start = home + new Vector3(Screen.width, 0f, 0f);
        for (float t = 0f; t < SLIDE_SECONDS; t += Time.deltaTime)
        {
            transform.localPosition = start + (home - start) * (t / SLIDE_SECONDS);
            yield return null;
        }
        transform.localPosition = home;
    }
}
