/*
 * Fires the ball-hit animation trigger whenever the ball collides with this object.
 */
using UnityEngine;

public class Circle : MonoBehaviour
{
    [SerializeField]
    Animator _anim;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag(TagsManager.Ball))
        {
            _anim.SetTrigger(AnimationManager.TriggerBallHitCircle);
        }
    }
}
