/*
 * Floating-text effect. StartAnimation places the text and hides it, then starts a coroutine that
 * waits the delay, shows the text, raises it by the given distance and fades its alpha along a
 * curve, and finally hides it again. Calling StartAnimation while a run is active stops the
 * earlier coroutine first, so only one run moves the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextAnimator : MonoBehaviour
{
    [SerializeField]
    private Text _myText;
    [SerializeField]
    private AnimationCurve _alphaAnim;

    private bool _isAnimating;

    private IEnumerator coroutine;

    public void StartAnimation(string text, Vector3 startPosition, float distance, float duration, float delay = 0)
    {
        if (_isAnimating)
        {
            StopCoroutine(coroutine);
        }
        _myText.enabled = false;
        _myText.text = text;
        _myText.transform.position = startPosition;
        _isAnimating = true;

        coroutine = AnimationCoroutine(distance, duration, delay);

        StartCoroutine(coroutine);
    }

    private IEnumerator AnimationCoroutine(float distance, float duration, float delay)
    {
        yield return new WaitForSeconds(delay);
        _myText.enabled = true;
        // Steps come from the frame time at the moment the delay ends. For example, 0.5 s at 0.02
        // s per frame gives 25 steps, each moving distance/25.
        var stepsCount = (int)(duration / Time.deltaTime);
        for (int i = 0; i < stepsCount; i++)
        {
            _myText.transform.position += Vector3.up * distance / stepsCount;
            _myText.color = new Color(_myText.color.r,
                _myText.color.g, _myText.color.b, _alphaAnim.Evaluate((float)i / stepsCount));

            yield return new WaitForEndOfFrame();
        }
        _myText.enabled = false;
        _isAnimating = false;
    }

}
