/*
 * Runs a round of catching the ball in baskets. It listens to the two live baskets and the ball,
 * scores each catch in the upper basket, then spawns the next basket higher up and shifts the pair
 * down. A throw turns camera following on and a catch turns it off. Pause, game over, retry and
 * the menus toggle the static input flag. A persisted retry flag makes the reloaded scene start
 * play at once. The high score lives in ObscuredPrefs and is reconciled with KiiManager's stored
 * score when signed in through Facebook.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

    private const string appLink = "https://play.google.com/store/apps/details?id=com.example.ballgame";

    [SerializeField] private CameraMover _cameraMover;

    [SerializeField] private GameObject _theBall;
    [SerializeField] private Ball _theBallComponent;


    [SerializeField] private Basket _firstBasket;
    [SerializeField] private Basket _secondBasket;

    [SerializeField] private GameObject _basketsPrefab;
    [SerializeField] private LeftRightBasket[] _SpecialBaskets;

    [SerializeField] private Range _angle;

    [SerializeField] private Text _scoreText;

    /// <summary>
    /// _score must exceed this value before any special-basket roll happens.
    /// </summary>
    [SerializeField] private int _specialBasketsBreakScore;

    /// <summary>
    /// Percent, compared with an integer roll from 0 to 99, so 0 never spawns and 100 always does.
    /// </summary>
    [Range(0, 100)] [SerializeField] private float _specialBasketProbability;
    [Range(0, 100)] [SerializeField] private float _starProbability;

    [SerializeField] private GameObject _pauseMenu;
    [SerializeField] private GameObject _gameOverMenu;
    [SerializeField] private GameObject _watchAdsMenu;



    [SerializeField] private TextAnimator _scoreAnimator;
    [SerializeField] private TextAnimator _perfectAnimator;
    [SerializeField] private TextAnimator _bounceAnimator;

    [SerializeField] private DunkShot _myDunkShot;

    [SerializeField] private StarLord _myStarLord;

    private bool _gameStarted = false;
    /// <summary>
    /// Static, so it outlives scene reloads. Retry and MainMenu set it back to true before
    /// reloading.
    /// </summary>
    private static bool _enableInput = true;
    /// <summary>
    /// Static and also set through StopCamera and ContinueCamera; Update follows the ball only
    /// while it is true.
    /// </summary>
    private static bool _updateCamera = false;
    public static bool EnableInput {
        get {

            return _enableInput;
        }
    }
    /// <summary>
    /// The Score setter writes here and refreshes the score label.
    /// </summary>
    private ObscuredInt _score;
    /// <summary>
    /// Shared cap for both the perfect streak and the bounce streak.
    /// </summary>
    private int _perfectBonusMax = 9;
    private int _basketsCount = 2;
    /// <summary>
    /// Streaks start at 1, meaning no bonus. A perfect streak of 3 scores 3 and shows "PERFECT x2".
    /// </summary>
    private int _perfectStreak = 1;
    private int _bounceStreak = 1;

    public int Score {
        get {
            return _score;
        }
        set {
            _score = value;
            _scoreText.text = _score.ToString();
        }
    }

    [SerializeField] private UnityEvent _onPlay;

    [SerializeField] private GameObject _loginButton;

    [SerializeField] private loadingMenu _myLoadingMenu;

    [SerializeField] private Text[] _highscoreTexts;

    public static UnityEvent AnalyticsOnGameBegan = new UnityEvent();
    public static UnityEvent AnalyticsOnGameLost = new UnityEvent();
    public static UnityEvent AnalyticsOnGamePaused = new UnityEvent();
    public static UnityEvent AnalyticsOnGameUnPaused = new UnityEvent();
    public static UnityEvent AnalyticsOnContinueGame = new UnityEvent();
    public static UnityEvent AnalyticsOnShare = new UnityEvent();
    public static UnityIntEvent AnalyticsOnSpecialBasketSpawned = new UnityIntEvent();

    [SerializeField] private Texture2D _shareTexture;
    [SerializeField] NativeShare _nativeShare;

    [SerializeField] Purchaser _purchaser;

    /// <summary>
    /// Reads and writes ObscuredPrefs on every access. Setting it also updates every high-score
    /// label.
    /// </summary>
    private int HighScore {
        get {
            return ObscuredPrefs.GetInt(PlayerPrefsKeys.Highscore);
        }
        set {
            ObscuredPrefs.SetInt(PlayerPrefsKeys.Highscore, value);
            SetupTexts(value);
        }
    }


    [SerializeField] private GameObject _tutorial;

    /// <summary>
    /// Stored through PlayerData so it survives the scene reload. It is cleared on quit and on
    /// pause.
    /// </summary>
    private bool IsRetry {
        get {
            return PlayerData.GetInt(PlayerPrefsKeys.IsRetry) > 0;
        }
        set {
            PlayerData.SetInt(PlayerPrefsKeys.IsRetry, value ? 1 : 0);
        }
    }

    private void Awake() {

        AdsManager.Init();

        if (KiiManager.Instance)
            _loginButton.SetActive(!KiiManager.Instance.IsFacebook);

        // After a retry reload, _onPlay fires immediately so the main menu is skipped.
        if (IsRetry) {
            _onPlay.Invoke();
        }

        // The initial pair is wired here; CreateBasket wires each later basket.
        _firstBasket.OnBallThrown += OnBallThrownHandler;
        _firstBasket.OnBasketActivated += OnBasketActivatedHandler;

        _secondBasket.OnBallThrown += OnBallThrownHandler;
        _secondBasket.OnBasketActivated += OnBasketActivatedHandler;

        _theBallComponent.OnGameOver += OnGameOverHandler;

        // Keeps the larger of the local and remote high scores: a higher local score is posted,
        // otherwise the remote value replaces the local one. The reply can arrive later, so
        // SetupTexts below first shows the local value.
        if (KiiManager.Instance && KiiManager.Instance.IsFacebook) {
            KiiManager.Instance.GetHighScore((int highScore) => {
                if (HighScore > highScore) {
                    KiiManager.Instance.PostScore((uint)HighScore, (bool a) => { });
                }
                else {
                    HighScore = highScore;
                }
            });
        }
        SetupTexts(HighScore);
    }

    private void Start() {
        if (IsRetry) {
            SoundManager.Instance.PlayMusic(Music.inGame);
        }
        else {
            SoundManager.Instance.PlayMusic(Music.mainMenu);
        }
    }

    void Update() {
        if (_updateCamera && _gameStarted) {
            // The camera follows only once the ball rises to or above the lower basket.
            if (_theBall.transform.position.y >= _firstBasket.transform.position.y) {
                _cameraMover.Move(_theBall.transform.position.y);

            }
        }

        // The dunk-shot marker tracks the ball while it flies and the lower basket's fake ball
        // otherwise.
        if (_updateCamera) {
            _myDunkShot.SetPosition(_theBall.transform.position);
        }
        else {
            _myDunkShot.SetPosition(_firstBasket.GetFakeBallPosition());
        }

        if (_tutorial.activeSelf && Input.GetMouseButtonDown(0)) {
            _tutorial.SetActive(false);
        }
    }

    private void SetupTexts(int value) {
        for (int i = 0; i < _highscoreTexts.Length; i++) {
            _highscoreTexts[i].text = value.ToString();
        }
    }

    /// <summary>
    /// Runs after a catch in the upper basket. It places a new basket on the opposite side of that
    /// basket, higher by its YDistance value, destroys the lower basket and shifts the pair. For
    /// example, an upper basket at (-1.2, 3) with XDistance 1.5 and YDistance 2.5 puts the new one
    /// at (1.5, 5.5).
    /// </summary>
    private void CreateBasket() {
        bool specialBasket = false;

        // True when the upper basket is at positive x. The new basket then goes to negative x,
        // uses the left variant, and mirrors its rotation.
        bool left = _secondBasket.transform.position.x > 0;
        if (_score > _specialBasketsBreakScore) {
            // Probability in percent; a special basket spawns when the roll is below this value.
            specialBasket = Random.Range(0, 100) < _specialBasketProbability;
        }

        // Analytics gets 0 for a normal basket and index + 1 for a special one.
        int index = -1;
        if (specialBasket) {
            index = Random.Range(0, _SpecialBaskets.Length);
            AnalyticsOnSpecialBasketSpawned.Invoke(index + 1);
        }
        else {
            AnalyticsOnSpecialBasketSpawned.Invoke(0);
        }
        var go = !specialBasket ?
            Instantiate(_basketsPrefab) :
            Instantiate((left ? _SpecialBaskets[index].LeftBasket : _SpecialBaskets[index].RightBasket));

        go.name = "Basket " + _basketsCount++;

        Basket nextBasket = go.GetComponent<Basket>();

        go.transform.position = new Vector3(
            (_secondBasket.transform.position.x < 0 ? 1f : -1f) * nextBasket.XDistance.Value,
            _secondBasket.transform.position.y + nextBasket.YDistance.Value
        );

        if (nextBasket.EnableRotation) {
            float angle = _angle.Value;
            if (left) angle = -angle;

            go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
        go.SetActive(true);

        // Both receive the perfect streak minus 3, so streak 1 passes -2 and streak 4 passes 1.
        _theBallComponent.SetBasketballShot(_perfectStreak - 3);
        _myDunkShot.SetDegree(_perfectStreak - 3);

        // The lower basket is destroyed and the upper one takes its place, so two live baskets
        // remain.
        Destroy(_firstBasket.gameObject);

        _firstBasket = _secondBasket;
        _secondBasket = nextBasket;
        // The new upper basket needs the ball reference and the same handlers as the first pair.
        _secondBasket.TheBall = _theBall;

        _secondBasket.OnBallThrown += OnBallThrownHandler;
        _secondBasket.OnBasketActivated += OnBasketActivatedHandler;

        // Stars spawn only on normal baskets; the roll must be below _starProbability.
        bool starSpawn = !specialBasket && Random.Range(0, 100) < _starProbability;
        if (starSpawn) {
            // CreateStar's return value is added to the new basket's OnDestroyBasket event.
            _secondBasket.OnDestroyBasket += _myStarLord.CreateStar(_secondBasket.transform.position + _secondBasket.transform.up * 0.5f);
        }

        //second star
        Vector2 margin = new Vector2(0f, 1);

        Vector2 point;
        // Tries a second star above the line between the two basket tops raised by one unit. It is
        // skipped when GetWayPoint fails.
        if (GetWayPoint(_firstBasket.Top + margin, _secondBasket.Top + margin, 1f, _secondBasket.Top.y, out point)) {
            _myStarLord.CreateStar(point);
        }
    }

    /// <summary>
    /// A fall before the first catch revives the ball in the lower basket. Later falls offer a
    /// rewarded video when one is ready, and otherwise end the round.
    /// </summary>
    private void OnGameOverHandler() {

        if (!_gameStarted) {
            Revive();
        }
        else {
            SoundManager.Instance.StopMusic();
            if (AdsManager.IsVideoReady)
                _watchAdsMenu.SetActive(true);
            else
                GameOver();
        }
    }

    public void Revive() {
        AnalyticsOnContinueGame.Invoke();
        SoundManager.Instance.ResumeMusic();
        _firstBasket.ActivateBasket(false);
        _theBallComponent.Reshape();
    }

    /// <summary>
    /// Input stays off until Retry or MainMenu. The stored high score is only ever raised here.
    /// </summary>
    public void GameOver() {
        AnalyticsOnGameLost.Invoke();
        SoundManager.Instance.PlaySfx(Sfx.gameOver);
        _gameOverMenu.SetActive(true);
        if (KiiManager.Instance.IsFacebook)
            KiiManager.Instance.PostScore((uint)Score, (bool a) => { });

        _enableInput = false;
        KiiManager.Instance.SaveData();
        if (Score > HighScore) {
            HighScore = Score;
        }

        AdsManager.ShowInterstatialAd();
    }

    public static void StopCamera() {
        _updateCamera = false;
    }

    public static void ContinueCamera() {
        _updateCamera = true;
    }

    /// <summary>
    /// A throw from either basket turns camera following on.
    /// </summary>
    private void OnBallThrownHandler(Basket basket) {
        _updateCamera = true;
    }

    /// <summary>
    /// Only a catch in the upper basket scores. A normal catch resets the perfect streak and scores
    /// 1, and a perfect one raises the streak and scores its value. For example, a perfect catch at
    /// streak 2 with a bouncy ball at bounce streak 1 scores 3 + 2 = 5. Any other collision state
    /// adds nothing from the switch.
    /// </summary>
    private void OnBasketActivatedHandler(Basket basket) {
        _updateCamera = false;
        if (basket == _secondBasket) {
            // The first scoring catch starts the round, which enables camera following and real
            // game over.
            if (!_gameStarted) {
                _gameStarted = true;
            }
            int scoreMade = 0;
            switch (_secondBasket.BallCollisionState) {
                case CollisionState.normal:
                    _perfectStreak = 1;
                    scoreMade = 1;
                    break;

                case CollisionState.perfect:
                    if (_perfectStreak < _perfectBonusMax) {
                        _perfectStreak++;
                    }
                    //perfect score                                    
                    scoreMade = _perfectStreak;
                    break;
            }


            if (_theBallComponent.IsBouncy) {
                if (_bounceStreak < _perfectBonusMax) {
                    _bounceStreak++;
                }
                scoreMade += _bounceStreak;
                // Clearing the flag makes each bounce count for only one catch.
                _theBallComponent.IsBouncy = false;
            }
            else {
                _bounceStreak = 1;
            }

            // Labels appear only for a streak above 1. Above 2 they gain a suffix of streak - 1,
            // so bounce streak 3 shows "BOUNCE +2".
            if (_perfectStreak > 1 || _bounceStreak > 1) {
                if (_perfectStreak > 1) { // 2+ perfect
                    _perfectAnimator.StartAnimation("PERFECT" + ((_perfectStreak > 2) ? " x" + (_perfectStreak - 1) : string.Empty), _secondBasket.transform.position, 1f, 1.4f);
                }
                if (_bounceStreak > 1) { // 2+ bounce
                    _bounceAnimator.StartAnimation("BOUNCE" + ((_bounceStreak > 2) ? " +" + (_bounceStreak - 1) : string.Empty), _secondBasket.transform.position, 0.4f, 0.7f);
                }
                _scoreAnimator.StartAnimation("+" + scoreMade, _secondBasket.transform.position, 0.5f, 0.7f, 0.7f);
            }
            else { //no perfect or bounce
                _scoreAnimator.StartAnimation("+" + scoreMade, _secondBasket.transform.position, 0.7f, 0.7f);
            }

            Score += scoreMade;


            // Runs before CreateBasket moves this basket into the lower slot.
            _secondBasket.PlayCatchAnimation(_perfectStreak > 1);
            SoundManager.Instance.PlaySfx(Sfx.score);
            CreateBasket();
        }
    }

    public void LoginWithFacebook() {
        KiiManager.Instance.FacebookLogin(OnFacebookLogin);
        _myLoadingMenu.OpenMenu("logging in");
    }

    /// <summary>
    /// On success, applies the same score reconciliation as Awake. The loading menu closes on
    /// success and on failure alike.
    /// </summary>
    private void OnFacebookLogin(bool success) {
        if (success) {
            _loginButton.SetActive(false);
            KiiManager.Instance.GetHighScore((int highScore) => {
                if (HighScore > highScore) {
                    KiiManager.Instance.PostScore((uint)HighScore, (bool a) => { });
                }
                else {
                    HighScore = highScore;
                }
            });
        }

        _myLoadingMenu.CloseMenu();
    }

    public void PauseGame() {
        _pauseMenu.SetActive(true);
        _enableInput = false;
        AnalyticsOnGamePaused.Invoke();
        AdsManager.ShowInterstatialAd();
        SoundManager.Instance.PauseMusic();
    }

    public void ResumeGame() {
        _pauseMenu.SetActive(false);
        _enableInput = true;
        AnalyticsOnGameUnPaused.Invoke();
        SoundManager.Instance.ResumeMusic();
    }

    /// <summary>
    /// Sets the persisted retry flag before reloading, so Awake and Start go straight into play
    /// music and _onPlay.
    /// </summary>
    public void Retry() {
        _enableInput = true;
        IsRetry = true;
        KiiManager.Instance.SaveData();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Reloads the same scene with the retry flag cleared, which starts on the main menu.
    /// </summary>
    public void MainMenu() {
        _enableInput = true;
        IsRetry = false;
        KiiManager.Instance.SaveData();

        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    public void OnChangeSkinHandler() {
        _firstBasket.AdjustFakeBall();
        _secondBasket.AdjustFakeBall();
    }
    public void Play() {
        // The tutorial shows once: the "new" flag clears as soon as it opens, and Update hides it
        // on the next click.
        if (PlayerData.GetBool("new")) {
            _tutorial.SetActive(true);
            PlayerData.SetBool("new", false);
        }

        _onPlay.Invoke();
        AnalyticsOnGameBegan.Invoke();
        SoundManager.Instance.PlayMusic(Music.inGame);
    }

    public void Share() {       
        AnalyticsOnShare.Invoke();
        _nativeShare.ShareImage("I'm playing this cool game and I got " + HighScore + " points \ncan you beat me?", _shareTexture, appLink);        
    }

    public void OnApplicationQuit() {
        IsRetry = false;
    }

    /// <summary>
    /// Going to the background clears the retry flag, so a later launch starts on the main menu.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            IsRetry = false;
        }
    }

    public void RemoveAds() {
        _purchaser.BuyProduct(StoreProduct.removeAds, null);
    }
    /// <summary>
    /// Last inputs and candidate of GetWayPoint, kept only for the gizmos below.
    /// </summary>
    Vector3 pointOne = Vector3.zero;
    Vector3 pointTwo = Vector3.zero;
    Vector3 pointVariable = Vector3.zero;

    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(pointOne, 0.25f);
        Gizmos.DrawWireSphere(pointTwo, 0.25f);

        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(pointVariable, 0.25f);
    }
  
    /// <summary>
    /// Picks a random point above the line through both points after their x ends are pulled inward
    /// by margin. It fails when the points are less than 2*margin apart in x. It also fails unless
    /// one of the first 14 draws lands strictly above the line, because the 15th draw always breaks
    /// out.
    /// </summary>
    public bool GetWayPoint(Vector2 point1, Vector2 point2, float margin, float yLimit, out Vector2 point) {

        pointOne = point1;
        pointTwo = point2;        

        float xMin = point1.x < point2.x ? point1.x : point2.x;
        float xMax = point1.x > point2.x ? point1.x : point2.x;

        float yMax = point1.y > point2.y ? point1.y : point2.y;
        float yMin = point1.y < point2.y ? point1.y : point2.y;

        if (xMax - xMin < 2 * margin) {

            point = Vector2.zero;
            return false;
        }

        // Moves the leftmost point right and the other left, so the line is rebuilt between the
        // pulled-in ends. For example, (-2, 3) and (2, 5) with margin 1 give (-1, 3) and (1, 5).
        if (point1.x == xMin) {
            point1.x += margin;
            point2.x -= margin;
        }
        else {
            point2.x += margin;
            point1.x -= margin;
        }

        xMin += margin;
        xMax -= margin;

        // For the example, m = (5 - 3) / (1 - (-1)) = 1 and c = 3 - 1*(-1) = 4, so a draw at x 0
        // must have y above 4.
        float m = (point2.y - point1.y) / (point2.x - point1.x);
        float c = point1.y - m * point1.x;

        int count = 0;

        do {
            point.x = UnityEngine.Random.Range(xMin, xMax);
            // y is drawn from a band that starts margin above the points' mid height and ends half
            // the height difference plus margin above yLimit.
            point.y = UnityEngine.Random.Range(yMin + (yMax - yMin) / 2 + margin, (yMax - yMin) / 2 + yLimit + margin);
            ++count;

            pointVariable = point;

            print("point: " + point + ", m: " + m);
            print("m * point.x + c: " + (m * point.x + c));

            if (count >= 15) {
                break;
            }

        } while (point.y <= (m * point.x + c));

        if (count >= 15) {
            return false;
        }

        return true;
    }

}
