/*
 * Pulls a ball toward a point fixed in the spaceship's local space while shrinking it, in timed
 * steps, then invokes a callback. GrapBall starts this coroutine and stops the ship's ping-pong
 * mover.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AlienSpaceship : MonoBehaviour
{

    [SerializeField]
    private Vector3 _localGrapPosition;
    [SerializeField]
    private float _duration;

    [SerializeField]
    private MovePingPong _myPingPongMover;


    [SerializeField]
    private float _scaleDelta;

    private void OnDrawGizmos ()
    {
        Gizmos.DrawWireSphere(transform.TransformPoint(_localGrapPosition), 0.1f);
    }

    public void GrapBall(GameObject ball, UnityAction onBallGrapped)
    {
        StartCoroutine(Grap(ball, onBallGrapped));

        _myPingPongMover.Stop();
    }

    private IEnumerator Grap(GameObject ball, UnityAction onBallGrapped)
    {
        const float delay = 0.03f;
        // For example, a duration of 0.6 gives 20 steps, each moving distance/20 and shrinking by
        // _scaleDelta/20. A duration below 0.03 gives 0 steps, so the loop is skipped and the
        // callback fires at once.
        int stepsCount = (int)(_duration / delay);

        // The direction and distance are fixed at the start, so the ball heads to where the grab
        // point was when the coroutine began.
        Vector3 movingDirection = this.transform.TransformPoint(_localGrapPosition) - ball.transform.position;

        Debug.DrawLine(this.transform.TransformPoint(_localGrapPosition), ball.transform.position, Color.white, 100);
        float distance = movingDirection.magnitude;
        float deltaPosition = distance / stepsCount;

        float scaledelta = _scaleDelta / stepsCount;



        movingDirection.Normalize();

        for(int i = 0; i < stepsCount; ++i)
        {
            ball.transform.position = ball.transform.position + deltaPosition * movingDirection;
            // Over every step the scale falls by _scaleDelta on each axis in total.
            ball.transform.localScale = ball.transform.localScale - scaledelta * Vector3.one; 
            
            yield return new WaitForSeconds(delay);
        }


        onBallGrapped();
    }
}
