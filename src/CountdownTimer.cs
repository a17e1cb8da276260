using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Text that counts down to a moment (unix seconds, UTC) as hours:minutes:seconds, once a
/// second, and stops at 00:00:00.
/// </summary>
public class CountdownTimer : MonoBehaviour
{
    public void SetupTimer(int endTimeUtc)
    {
        StopAllCoroutines();
        StartCoroutine(CountDown(endTimeUtc));
    }

    IEnumerator CountDown(int endTimeUtc)
    {
        while (true)
        {
            long left = Math.Max(0L, endTimeUtc - DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            GetComponent<Text>().text = string.Format("{0:00}:{1:00}:{2:00}", left / 3600, left / 60 % 60, left % 60);
            if (left == 0)
            {
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
