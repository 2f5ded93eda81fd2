/*
 * Handles the thrown ball's contacts: wall hits make it bouncy, a laser dissolves it, a game-over
 * trigger ends the game, and an alien spaceship grabs it. The laser and spaceship paths both
 * remove the Rigidbody2D and end by invoking OnGameOver. Reshape undoes whichever of those two
 * happened so play can continue. SetBasketballShot adjusts the trail and the star effect for a
 * shot grade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Ball : MonoBehaviour
{
    [SerializeField]
    float _time1, _time2, _time3;
    [SerializeField]
    TrailRenderer _myTrail;
    [SerializeField]
    GameObject _stars;
    [SerializeField]
    Dissolver _myDissolver;
    public UnityAction OnGameOver;
    Renderer _renderer;

    public bool IsBouncy { get; set; } = false;

    bool _isDissolved = false;
    bool _isGrapped = false;

    private void Start()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }
    private void OnEnable()
    {
        // Bounciness is reset each time the ball is enabled, so only wall contact after enabling
        // counts.
        IsBouncy = false;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag(TagsManager.Wall) || collision.gameObject.CompareTag(TagsManager.ExtraWall))
            IsBouncy = true;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(TagsManager.Laser))
        {
            _isDissolved = true;
            Dissolve(other.GetComponent<LaserColor>().Value);
        }
        else if (other.CompareTag(TagsManager.GameOver))
            OnGameOver();
        else if (other.CompareTag(TagsManager.AlienSpaceship))
            GetGrapped(other.gameObject.GetComponent<AlienSpaceship>());
    }


    void GetGrapped(AlienSpaceship ship)
    {
        GameManager.StopCamera();
        Destroy(GetComponent<Rigidbody2D>());
        // This callback runs when the ship completes the grab; only then is the ball marked
        // grabbed and the game ended.
        ship.GrapBall(this.gameObject, ()=> { 
            _isGrapped = true;
            OnGameOver();
        });
    }    
    public void Dissolve(Color color)
    {
        _myDissolver.Dissolve(color);
        StartCoroutine(GameOver());
        
    }
    public void Reshape()
    {
        // A dissolve is undone first; the grabbed branch restarts the camera stopped in GetGrapped
        // and restores the ball's scale.
        if (_isDissolved)
        {
            _myDissolver.Reshape();
            _isDissolved = false;
        }
        else if (_isGrapped)
        {
            GameManager.ContinueCamera();
            transform.localScale = Vector3.one;
            _isGrapped = false;
        }

    }

    IEnumerator GameOver()
    {
        // The two waits add up to the dissolver's Duration, so OnGameOver fires as the dissolve
        // ends; the body is removed after the first 0.04 s.
        yield return new WaitForSeconds(0.04f);
        Destroy(GetComponent<Rigidbody2D>());
        yield return new WaitForSeconds(_myDissolver.Duration - 0.04f);
         OnGameOver();

    }

    public void SetBasketballShot(int degree)
    {
        // Grades 0 to 2 each add an effect, any negative grade resets the trail time and hides the
        // stars, and grades above 2 change nothing.
        if (degree == 0)
        {
            _myTrail.enabled = true;
            _myTrail.time = _time2;
        }
        else if (degree == 1)
        {
            _myTrail.time = _time3;
        }
        else if (degree == 2)
        {
            _stars.SetActive(true);
        }
        else if (degree < 0)
        {
            _myTrail.time = _time1;
            _stars.SetActive(false);
        }
    }

}
