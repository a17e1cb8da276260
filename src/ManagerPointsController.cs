using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The manager level panel of the top bar: the level in its "LevelText" child and the points
/// towards the next level ("points/needed") in its "PointsText" child.
/// </summary>
public class ManagerPointsController : MonoBehaviour
{
    int shownLevel;
    int shownPoints;

    public void SetManagerPoints(int level, int points)
    {
        StopAllCoroutines();
        Draw(level, points);
    }

    /// <summary>
    /// Counts the points up to the new value over the given time; on a new level the count starts
    /// from 0, and at the end the level-up screen shows and the level-points badge is redrawn.
    /// </summary>
    public void StartManagerPointsTransition(int points, int level, float seconds)
    {
        StopAllCoroutines();
        int startPoints = level == shownLevel ? shownPoints : 0;
        StartCoroutine(Transition(startPoints, points, level, seconds, shownLevel));
    }

    IEnumerator Transition(int startPoints, int endPoints, int level, float seconds, int startLevel)
    {
        for (float t = 0f; t < seconds; t += Time.deltaTime)
        {
            Draw(level, (int)Mathf.Lerp(startPoints, endPoints, t / seconds));
            yield return null;
        }
        Draw(level, endPoints);
        Util.DebugLog("Manager level " + level + ": " + endPoints + "/" + Util.GetNextManagerLevelXP(level));
        if (level > startLevel)
        {
            GameManager.instance.DrawManagerLevelUpScreen(startLevel);
            GameManager.instance.SetManagerLevelPointsNotification();
        }
    }

    void Draw(int level, int points)
    {
        shownLevel = level;
        shownPoints = points;
        transform.Find("LevelText").GetComponent<Text>().text = level.ToString();
        transform.Find("PointsText").GetComponent<Text>().text = points + "/" + Util.GetNextManagerLevelXP(level);
    }
}
