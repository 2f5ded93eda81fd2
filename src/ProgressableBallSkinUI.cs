/*
 * Writes progress straight to an image's fill amount, which Unity clamps to 0–1.
 */
using UnityEngine;
using UnityEngine.UI;
public class ProgressableBallSkinUI : MonoBehaviour {
	[SerializeField]
	private Image _progressBar;

	public void Progress(float percentage) {
		_progressBar.fillAmount = percentage;
	}
}
