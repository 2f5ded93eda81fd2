using UnityEngine;

public class StarsAnim : MonoBehaviour
{
    [SerializeField]
    private Animator _anim;

    // Start is called before the first frame update
    void Start()
    {
        SetSpeed();
    }

    public void SetSpeed()
    {
        // Each instance gets a random speed between 0.1 and 1, so the stars drift out of step.
        _anim.SetFloat("speed", 
            Random.Range(0.1f, 1));
    }
}
