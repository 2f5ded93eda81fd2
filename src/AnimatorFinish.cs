/*
 * FinishAnim invokes the inspector-assigned _onAnimFinished event.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimatorFinish : MonoBehaviour
{
    [SerializeField]
    UnityEvent _onAnimFinished;
    public void FinishAnim()
    {
        _onAnimFinished.Invoke();
    }
}
