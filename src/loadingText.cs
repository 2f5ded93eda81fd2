/*
 * While enabled, animates a "loading" label by appending a growing number of dots once per second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class loadingText : MonoBehaviour {

	[SerializeField]
	private Text _loadingText;

	[SerializeField]
	private int _maxDotsCount;
	private int _dotsCount = 0;

	private void OnEnable() {
		StartCoroutine(Cycle());
	}

	private IEnumerator Cycle() {

		while (true) {
			string loadingText = "loading";
			for (int i = 0; i < _dotsCount; ++i) {
				loadingText += ".";
			}

			// Dots cycle from 0 up to _maxDotsCount - 1: with 4, the label goes from no dots to
			// three dots and back.
			_dotsCount = (int)Mathf.Repeat(++_dotsCount, _maxDotsCount);

			_loadingText.text = loadingText;
			yield return new WaitForSeconds(1f);
		}

	}

	private void Update() {
	}
}
