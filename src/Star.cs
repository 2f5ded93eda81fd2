/*
 * A collectible star that reports, through _onCollect, when a ball leaves its trigger, and can
 * then fly along a curved path to a destination. The flight stops the ping-pong mover, moves
 * linearly toward the target, adds a sideways offset from one curve scaled by _amp, and rotates by
 * a second curve. On arrival it snaps to the exact target, runs the callback, plays the star sound
 * and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Star : MonoBehaviour
{
    [SerializeField]
    private MovePingPong _myPingPongMover;
    [SerializeField]
    private UnityAction _onReachDestination;

    [SerializeField]
    private AnimationCurve _yMovement;
    [SerializeField]
    private AnimationCurve _rotation;
    [SerializeField]
    private float _amp;

    [SerializeField]
    private Transform _target;

    public UnityAction<Star> _onCollect;

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Reacts when a Ball-tagged collider exits. The delegate is null-checked because nothing
        // may have subscribed.
        if (collision.CompareTag(TagsManager.Ball))
        {
            if(_onCollect != null)
            _onCollect(this);
        }
    }

    public void MoveMe(Vector3 destination, float duration, UnityAction onReachDestination = null)
    {
        _myPingPongMover.Stop();
        _onReachDestination = onReachDestination;

        StartCoroutine(MoveStarCoroutine(duration, destination, onReachDestination));
    }

    private IEnumerator MoveStarCoroutine(float duration, Vector3 destination, UnityAction onReachDestination)
    {
        // The step count comes from the current frame time. For example, 1.2 s at 0.016 s per
        // frame gives 75 steps, and each step waits one frame, so the real duration varies with
        // frame rate.
        var stepsCount = (int)(duration / Time.deltaTime);
        var startPos = transform.position;
        //horizontal direction
        var movementDirHoriz = destination - startPos;
        var distance = movementDirHoriz.magnitude;

        //vertical direction
        var movementDirVer = movementDirHoriz;
        movementDirHoriz = movementDirHoriz.normalized;
        // Takes the perpendicular of the unit direction (rotated 90° counterclockwise): direction
        // (1,0) gives (0,1). The z value of the unnormalized difference is kept.
        movementDirVer.x = -movementDirHoriz.y;
        movementDirVer.y = movementDirHoriz.x;

        print(destination + "..." + (movementDirHoriz * distance + movementDirVer * _amp * _yMovement.Evaluate(1) + startPos));
        
        for (int i = 0; i < stepsCount; i++)
        {
            yield return new WaitForEndOfFrame();
            transform.rotation = Quaternion.Euler(0, 0, 180 * _rotation.Evaluate(((float)i / stepsCount)));
            transform.position = movementDirHoriz * (distance * i / stepsCount) + movementDirVer * _amp * _yMovement.Evaluate(((float)i / stepsCount)) + startPos;
        }
        // The final snap covers the last fraction of the path, because i never reaches stepsCount
        // inside the loop.
        transform.rotation = Quaternion.identity;
        transform.position = destination;
        print(transform.position);

        if (onReachDestination != null) onReachDestination();
        SoundManager.Instance.PlaySfx(Sfx.star);
        gameObject.SetActive(false);
    }

    public void DestroyMe()
    {
        if(gameObject)
        Destroy(gameObject);
    }
}
