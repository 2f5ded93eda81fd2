/*
 * Start runs as an endless coroutine that waits _timeRange.Value seconds, then activates the
 * comet, and repeats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CometAnimator : MonoBehaviour
{
    [SerializeField]
    Range _timeRange;
    [SerializeField]
    GameObject _comet;
    IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(_timeRange.Value);
            _comet.SetActive(true);
        }
    }
}
