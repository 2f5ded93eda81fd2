/*
 * Makes the ad-for-stars button interactable only when AdsManager reports a video ready. The check
 * runs on each enable and, when RefreshButton is called, again at the end of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WatchAdsForMoney : MonoBehaviour
{

    [SerializeField]
    private Button _myButton;

    private void OnEnable()
    {
        _myButton.interactable = AdsManager.IsVideoReady;
    }

    public void RefreshButton()
    {
        StartCoroutine(RefreshButtonCoroutine());
    }

    private IEnumerator RefreshButtonCoroutine()
    {
        yield return new WaitForEndOfFrame();
        _myButton.interactable = AdsManager.IsVideoReady;
    }
}
