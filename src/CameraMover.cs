/*
 * Moves the camera toward a target set by Move, placed _targetYDiff below the given y at z -10, at
 * 100 units per second. Stop and Continue toggle a static flag shared by every instance. A zero
 * target means no move has been requested yet.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraMover : MonoBehaviour
{
    [SerializeField]
    float _targetYDiff;

    static bool _isStopped;

    Vector3 _targetPosition = Vector3.zero;

    public void Move(float currentY)
    {
        _targetPosition = Vector3.up * (currentY-_targetYDiff)- 10*Vector3.forward;
    }

    public static void Stop()
    {
        _isStopped = true;
    }
    public static void Continue()
    {
        _isStopped = false;
    }

    private void Update()
    {
        if (!_isStopped && transform.position != _targetPosition && _targetPosition != Vector3.zero)
            transform.position = Vector3.MoveTowards(transform.position, _targetPosition, Time.deltaTime * 100);
    }
}
