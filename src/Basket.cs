/*
 * Drives one launcher basket. While the basket is active and input is enabled, dragging stretches
 * the net, tilts the basket and shows the predicted path, and releasing throws the ball. The real
 * ball stays hidden while a fake ball sprite sits in the net. ThrowBallCoroutine relaxes the net
 * and centres the fake ball, then throwBall swaps in the real ball with a new Rigidbody2D and an
 * impulse. ActivateBasket is the reverse step when a ball is caught, and listeners learn of
 * activation, throws and destruction through the UnityAction fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Basket : MonoBehaviour
{
    /// <summary>
    /// maxForce caps the throw impulse, while maxNetForce and maxScaleY map that impulse onto the
    /// net's stretch.
    /// </summary>
    const float maxForce = 17;
    const float maxTransparencyForce = 12;
    const float maxNetForce = 10;
    const float maxScaleY = 0.7f;

    /// <summary>
    /// Ball height in world units that AdjustFakeBall fits the fake ball sprite against.
    /// </summary>
    const float ballHeight = 0.6f;

    /// <summary>
    /// Presses count only within this many units above or below the camera's y position.
    /// </summary>
    private const float maxY = 3;
    private Vector3 _beginPos;
    [SerializeField]
    GameObject _theBall;
    [SerializeField]
    Transform _thefakeBall;
    [SerializeField]
    Transform _net;
    [SerializeField]
    bool _enableRotation;
    [SerializeField]
    Range _yDistance, _xDistance;
    [SerializeField]
    BasketSpecial _basketSpecial;
    [SerializeField]
    Transform _top;
    SpriteRenderer _fakeBallRenderer;

    public UnityAction OnDestroyBasket;
    public UnityAction<Basket> OnBasketActivated;
    public UnityAction<Basket> OnBallThrown;



    CollisionState _ballCollisionState;

    [SerializeField]
    Color _activeColor;
    [SerializeField]
    SpriteRenderer[] _basketCircle;
    [SerializeField]
    bool _active = false;
    Animator _anim;

    public bool IsActive
    {
        get { return _active; }
    }

    public GameObject TheBall
    {
        set
        {
            _theBall = value;
            AdjustFakeBall();
        }
    }

    public Vector2 Top
    {
        get => _top.transform.position;
    }

    public void AdjustFakeBall()
    {
        // Create a copy of the sprite so it doesn't adjust anything else
        Texture2D myBallTexture = _theBall.GetComponent<SpriteRenderer>().sprite.texture;
        _fakeBallRenderer = _thefakeBall.GetComponent<SpriteRenderer>();

        // Adjust the fake ball texture to match the real one
        float pixelsPerUnit = _theBall.GetComponent<SpriteRenderer>().sprite.pixelsPerUnit;
        float fakeBallHeight = myBallTexture.height / pixelsPerUnit;
        // Worked example: a 128 px tall texture at 100 pixels per unit is 1.28 units tall, so
        // pivotUnits = (1.28 - 0.6) / 2 = 0.34 and pivotRatio = 0.34 / 0.6 ≈ 0.57.
        float pivotUnits = (fakeBallHeight - ballHeight) / 2;
        float pivotRatio = pivotUnits / ballHeight;

        // Create new texture using the details of the original
        Sprite mySprite = Sprite.Create(
            myBallTexture,
            new Rect(0, 0, myBallTexture.width, myBallTexture.height),
            new Vector2(0.5f, pivotRatio),
            pixelsPerUnit
        );

        _fakeBallRenderer.sprite = mySprite;
    }

    public CollisionState BallCollisionState
    {
        get { return _ballCollisionState; }
    }

    public bool EnableRotation
    {
        get => _enableRotation;
    }
    public Range YDistance
    {
        get => _yDistance;
    }
    public Range XDistance
    {
        get => _xDistance;
    }

    bool isPressed = false;
    bool isBallThrown = false;

    private Vector2 _initialForce = new Vector2(0f, -1f);
    private float power = 5;
    private Vector3 _force = Vector3.zero;
    private Vector3 _fakeBallPosition;

    void Start()
    {
        isPressed = isBallThrown = false;
        _fakeBallPosition = _thefakeBall.localPosition;
        // Each basket starts out perfect; SetNotPerfect can only lower that.
        _ballCollisionState = CollisionState.perfect;

        // Check if there is an inital ball instance
        if (_theBall)
        {
            AdjustFakeBall();
        }
    }

    void Update()
    {
        // Only the active basket reads input, and no basket does while GameManager.EnableInput is
        // false.
        if (!GameManager.EnableInput)
            return;
        if (!_active)
            return;


        if (Input.GetMouseButtonDown(0))
        {
            _beginPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A press outside that band leaves isPressed false, so neither the drag nor the
            // release affects the throw.
            isPressed = _beginPos.y >= -maxY + Camera.main.transform.position.y && _beginPos.y <= maxY + Camera.main.transform.position.y;
        }
        else if (isPressed && Input.GetMouseButtonUp(0))
        {
            isPressed = false;
            // A throw starts only if no ball has been thrown from this basket since its last
            // activation.
            if (!isBallThrown)
                StartCoroutine(ThrowBallCoroutine());
        }

        if (isPressed)
        {
            // Worked example: dragging from (0, 0) to (0, -2) gives ((0, -2) + (0, -1)) * 5 = (0,
            // -15), with magnitude 15.
            Vector3 termForce = GetForceFrom(_beginPos, Camera.main.ScreenToWorldPoint(Input.mousePosition));

            // Longer drags keep their direction but are clamped to length 17; a drag to (0, -5)
            // gives 30, which is scaled down to 17.
            if (termForce.magnitude > maxForce)
                termForce = termForce / termForce.magnitude * maxForce;
            // For magnitude 15 the net's y scale is 1 + 15 / 10 * 0.7 = 2.05, and the fake ball
            // gets the inverse y scale, 1 / 2.05.
            _net.localScale = Vector3.one + Vector3.up * (termForce.magnitude / maxNetForce) * maxScaleY;
            _thefakeBall.localScale = new Vector3(1, 1 / _net.localScale.y, 1);

            // The impulse points opposite the drag, so pulling down throws the ball upward.
            _force = -termForce;

            // Turns the basket so its up axis points along the throw direction.
            transform.rotation = Quaternion.LookRotation(Vector3.forward, -termForce);
            PointsManager.setTrajectoryPoints(transform.position, termForce);
        }
    }

    IEnumerator ThrowBallCoroutine()
    {
        // This loop has no yield, so the net returns to scale one in steps of 0.005 within a
        // single frame.
        while (_net.localScale != Vector3.one)
        {
            _net.localScale = Vector3.MoveTowards(_net.localScale, Vector3.one, 0.005f);
            _thefakeBall.localScale = new Vector3(1, 1 / _net.localScale.y, 1);
        }

        // The fake ball then slides 0.1 units per frame to the basket centre, where the real ball
        // appears.
        while (_thefakeBall.position != transform.position)
        {
            _thefakeBall.position = Vector3.MoveTowards(_thefakeBall.position, transform.position, 0.1f);
            yield return new WaitForEndOfFrame();
        }

        throwBall();
    }

    void throwBall()
    {
        if (OnBallThrown != null)
            OnBallThrown(this);
        SoundManager.Instance.PlaySfx(Sfx.throwBall);
        _theBall.SetActive(true);
        _thefakeBall.gameObject.SetActive(false);

        // A new Rigidbody2D is added for each throw, and ActivateBasket and Ball remove it again,
        // so a caught ball has no physics until its next throw; continuous detection keeps the
        // fast ball from skipping past thin colliders.
        Rigidbody2D ballRigid = _theBall.AddComponent<Rigidbody2D>();
        ballRigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        ballRigid.AddForce(_force, ForceMode2D.Impulse);
        isBallThrown = true;
        // Deactivating stops this basket from reading input until ActivateBasket runs again.
        _active = false;

        PointsManager.HidePoints();
    }

    private Vector2 GetForceFrom(Vector3 fromPos, Vector3 toPos)
    {
        // Because of the fixed (0, -1) offset, a press with no movement still yields a force of
        // (0, -5).
        return (new Vector2(toPos.x, toPos.y) - new Vector2(fromPos.x, fromPos.y) + _initialForce) * power;
    }

    public void ActivateBasket(bool updateColor = true)
    {

        // useful if the next ball went to the basket but the ball juped away
        if (_basketSpecial)
            Destroy(_basketSpecial);
        Destroy(_theBall.GetComponent<Rigidbody2D>());
        if (OnBasketActivated != null)
            OnBasketActivated(this);


        _thefakeBall.localPosition = _fakeBallPosition;
        isBallThrown = false;
        _thefakeBall.gameObject.SetActive(true);
        _theBall.SetActive(false);
        _theBall.transform.position = transform.position;
        // The circles are recoloured only when updateColor is true and the basket was not already
        // active.
        if (updateColor && !_active)
        {
            for (int i = 0; i < _basketCircle.Length; i++)
            {
                _basketCircle[i].color = _activeColor;
            }
        }
        PlayScaleRotateAnimation();
        _active = true;
    }
    public void PlayScaleRotateAnimation()
    {
        StartCoroutine(RotateBasket(.2f, true));
    }
    public void PlayScaleAnimation()
    {
        StartCoroutine(RotateBasket(.2f, false));
    }

    // takes rotation animated in seconds
    IEnumerator RotateBasket(float duration, bool enableRotate)
    {
        Quaternion targetRotation = Quaternion.identity;

        // The step count depends on the current frame time: with Time.deltaTime at 0.02, 0.2 s
        // gives 10 steps, a scale step of 0.04, and a rotation step of one tenth of the current z
        // angle.
        int stepsCount = (int)(duration / Time.deltaTime);
        float scaleStep = 0.4f / stepsCount;
        float rotationStep = Mathf.Abs(transform.eulerAngles.z) / stepsCount;
        bool backToOne = false;

        Vector3 targetScale = new Vector3(1, 1.2f, 1);

        for (int i = 0; i < stepsCount; i++)
        {
            // The net grows toward a y scale of 1.2 until it reaches it, then shrinks back toward
            // 1 for the remaining steps.
            if (_net.localScale.y >= 1.2f && !backToOne)
            {
                backToOne = true;
            }
            if (backToOne)
            {
                _net.localScale = Vector3.MoveTowards(_net.localScale, Vector3.one, scaleStep);
                _thefakeBall.localScale = new Vector3(1, 1 / _net.localScale.y, 1);
            }
            else
            {
                _net.localScale = Vector3.MoveTowards(_net.localScale, targetScale, scaleStep);
                _thefakeBall.localScale = new Vector3(1, 1 / _net.localScale.y, 1);
            }




            if (enableRotate)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationStep);
            yield return new WaitForEndOfFrame();
        }
        // Final scales are set exactly, in case the steps did not land on them.
        _net.localScale = Vector3.one;
        _thefakeBall.localScale = Vector3.one;
    }
    public void SetNotPerfect()
    {
        // Only perfect is lowered, so a basket already marked normal stays normal.
        if (_ballCollisionState == CollisionState.perfect)
            _ballCollisionState = CollisionState.normal;
    }

    public void PlayCatchAnimation(bool perfect)
    {
        // The Animator is looked up on first use and then reused.
        if (!_anim)
            _anim = GetComponent<Animator>();
        if (perfect)
            _anim.SetTrigger(AnimationManager.CatchPerfect);
        else
            _anim.SetTrigger(AnimationManager.CatchSmall);


    }

    public Vector3 GetFakeBallPosition()
    {
        return _thefakeBall.position;
    }

    private void OnDestroy()
    {
        // OnDestroyBasket lets listeners react when this basket is removed.
        if (OnDestroyBasket != null)
            OnDestroyBasket();
    }
}
