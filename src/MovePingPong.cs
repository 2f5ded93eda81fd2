/*
 * Swings an object back and forth along one axis, around the position it had on Awake, using the
 * sine of accumulated time. Move and Stop only set the state that Update checks. Time keeps its
 * value across Stop, so a later Move resumes the same phase. ResetPosition puts the object back
 * without resetting time. The editor gizmos mark the end points of the swing.
 */
using UnityEngine;

public class MovePingPong : MonoBehaviour {

    private enum State {
        moving,
        idle
    }

    [SerializeField]
    private PingPongDirection _direction;

    [SerializeField]
    private float _maxDistance;

    [SerializeField]
    private float _speed;

    [SerializeField]
    private bool _moveOnAwake;

    private State _myState;

    /// <summary>
    /// This field is serialized, but Awake overwrites it with the current position, so the swing
    /// centers on where the object starts.
    /// </summary>
    [SerializeField]
    private Vector3 _initialPosition;

    private float _time;

    private void Awake() {

        _initialPosition = transform.position;

        if (_moveOnAwake) {
            Move();
        }
    }

    public void Move() {
        _myState = State.moving;
    }

    public void Stop() {
        _myState = State.idle;
    }

    public void ResetPosition() {
        transform.position = _initialPosition;
    }

    private void Update() {

        if (_myState == State.moving) {
            // The offset runs between -_maxDistance and +_maxDistance with a period of 2π/_speed.
            // For example, with _speed 2 and _maxDistance 3, it peaks at 3 when _time is about
            // 0.785 s.
            float delta = Mathf.Sin(_time * _speed) * _maxDistance;

            switch (_direction) {
                case PingPongDirection.horizontal:
                    // Only the moving axis is rebuilt from the start position; the other
                    // coordinates keep their current values each frame.
                    transform.position = new Vector3(_initialPosition.x, transform.position.y, transform.position.z) + Vector3.right * delta;
                    break;
                case PingPongDirection.vertical:
                    transform.position = new Vector3(transform.position.x, _initialPosition.y, transform.position.z) + Vector3.up * delta;
                    break;
                case PingPongDirection.rightHorizontal:
                    // Taking the absolute value keeps the object on one side of its start, so it
                    // bounces back at the start twice per sine period.
                    transform.position = new Vector3(_initialPosition.x, transform.position.y, transform.position.z) + Vector3.right * Mathf.Abs(delta);
                    break;
                case PingPongDirection.leftHorizontal:
                    transform.position = new Vector3(_initialPosition.x, transform.position.y, transform.position.z) + Vector3.left * Mathf.Abs(delta);
                    break;
                case PingPongDirection.upVertical:
                    transform.position = new Vector3(transform.position.x, _initialPosition.y, transform.position.z) + Vector3.up * Mathf.Abs(delta);
                    break;
                case PingPongDirection.downVertical:
                    transform.position = new Vector3(transform.position.x, _initialPosition.y, transform.position.z) + Vector3.down * Mathf.Abs(delta);
                    break;
            }

            // Time advances after positioning, so the first moving frame sits exactly on the start
            // point.
            _time += Time.deltaTime;
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.cyan;

        switch (_direction) {
            case PingPongDirection.horizontal:
                Gizmos.DrawWireSphere(_initialPosition + Vector3.right * _maxDistance, 0.1f);
                Gizmos.DrawWireSphere(_initialPosition - Vector3.right * _maxDistance, 0.1f);
                break;
            case PingPongDirection.vertical:
                Gizmos.DrawWireSphere(_initialPosition + Vector3.up * _maxDistance, 0.1f);
                Gizmos.DrawWireSphere(_initialPosition - Vector3.up * _maxDistance, 0.1f);
                break;
            case PingPongDirection.rightHorizontal:
                Gizmos.DrawWireSphere(_initialPosition + Vector3.right * _maxDistance, 0.1f);
                break;
            case PingPongDirection.leftHorizontal:
                Gizmos.DrawWireSphere(_initialPosition - Vector3.right * _maxDistance, 0.1f);
                break;
            case PingPongDirection.upVertical:
                Gizmos.DrawWireSphere(_initialPosition + Vector3.up * _maxDistance, 0.1f);
                break;
            case PingPongDirection.downVertical:
                Gizmos.DrawWireSphere(transform.position - Vector3.up * _maxDistance, 0.1f);
                break;
        }
    }
}
