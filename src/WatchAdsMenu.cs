/*
 * A revive-offer panel. Each time it is enabled, it fills a loading image over _waitingTime and
 * ends the game when time runs out or Close is called. WatchAds hides the panel and shows a video
 * ad; completing the ad revives the player, and skipping it goes to Close, ending the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WatchAdsMenu : MonoBehaviour
{
	[SerializeField]
	private Image _loadingImg;
	[SerializeField]
	private GameManager _myGameManager;
	[SerializeField]
	private float _waitingTime;

	private float time;

	private void OnEnable()
	{
		time = 0;
		_loadingImg.fillAmount = 0;
		StartCoroutine("CountDown");
	}

	private IEnumerator CountDown()
	{
		while (time < _waitingTime)
		{
			yield return new WaitForSeconds(0.05f);
			// Counts fixed 0.05 s steps rather than measured time, so a 3 s wait takes about 60
			// steps to fill.
			time += 0.05f;
			_loadingImg.fillAmount = time / _waitingTime;
		}
		Close();
	}

	public void Close()
	{
		StopCoroutine("CountDown");
		this.gameObject.SetActive(false);
		_myGameManager.GameOver();
	}

	private void Revive()
	{
		StopCoroutine("CountDown");
		this.gameObject.SetActive(false);
		_myGameManager.Revive();
	}

	public void WatchAds()
	{
		StopCoroutine("CountDown");
		this.gameObject.SetActive(false);
		AdsManager.ShowVideoAd(Revive, Close);
	}
}
