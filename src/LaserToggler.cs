/*
 * Runs an endless laser cycle: the laser stays on for an on interval, then its collider and
 * animation switch off for an off interval, then a warning indicator shows briefly before both
 * switch back on.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LaserToggler : MonoBehaviour
{
    [SerializeField] private Range _onInterval;
    [SerializeField] private Range _offInterval;
    [SerializeField] private float _indicatorTime;
    [SerializeField] private Collider2D _laserCollider;
    [SerializeField] private Animator _laserAnimator;
    [SerializeField] private GameObject _indicator;


    /// <summary>
    /// Unity runs this Start as a coroutine, so each yield pauses the loop across frames; the first
    /// wait assumes the laser begins on.
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(_onInterval.Value);
            _laserCollider.enabled = false;
            _laserAnimator.SetBool("laserOn", false);
            yield return new WaitForSeconds(_offInterval.Value);
            _indicator.SetActive(true);
            yield return new WaitForSeconds(_indicatorTime);
            _indicator.SetActive(false);
            _laserAnimator.SetBool("laserOn", true);
            _laserCollider.enabled = true;
        }
    }
}
