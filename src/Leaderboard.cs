/*
 * Shows a friends or a global score table. Enabling the object sends two asynchronous leaderboard
 * requests through KiiManager, and each reply is stored in its own fields with its own loaded
 * flag. Whichever reply arrives second calls InitLeaderboard, which picks the friends or global
 * data by _isFriends. It hands that data to OnLeadeBoardLoaded, which fills the pooled rows, sizes
 * the scroll area and shows or hides the separate local-user row. Refresh switches tables later
 * without a new request, and OpenLeaderboard opens the view only after a Facebook login.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Leaderboard : MonoBehaviour {

    /// <summary>
    /// Pooled row views used in order: row i shows user i, and rows past the user count are hidden.
    /// </summary>
    [SerializeField]
    private LeaderboardUser[] _leaderboardUsers;

    [SerializeField]
    private GameObject _loading;

    [SerializeField]
    private GameObject _allUsers;

    [SerializeField]
    private RectTransform _usersSlider;

    [SerializeField]
    private Text _rankTxt;

    [SerializeField]
    private GameObject _loginMessage;

    [SerializeField]
    private LeaderboardUser _localUser;

    [SerializeField]
    private RectTransform _mask, _slider;

    /// <summary>
    /// The last received lists and local entries for each table, kept so Refresh can redraw without
    /// reloading.
    /// </summary>
    private User[] _frinedsUsers;
    private User[] _globalUsers;

    private User _localUserFriends;
    private User _localUserGlobal;

    /// <summary>
    /// Chooses which table InitLeaderboard draws; false, the default, means global.
    /// </summary>
    private bool _isFriends;

    private bool _isGlobalLeaderboradLoaded;
    private bool _isFriendsLeaderboardLoaded;

    private void OnEnable() {
        // Every activation reloads both tables, including the one that OpenLeaderboard triggers.
        LoadLeaderboard();
    }

    //Loads both local leadeboad (user friends leaderboard + user global leaderboard)
    public void LoadLeaderboard() {

        _allUsers.SetActive(false);
        _localUser.gameObject.SetActive(false);
        _loading.SetActive(true);

        // Without a KiiManager instance no request is made, and the loading indicator stays up.
        if (KiiManager.Instance) {
            // The flags are cleared first, so the view is redrawn only after both tables have been
            // stored again.
            _isGlobalLeaderboradLoaded = false;
            _isFriendsLeaderboardLoaded = false;

            KiiManager.Instance.GetLeaderboard(OnFriendsLeaderboardLoaded, true);
            KiiManager.Instance.GetLeaderboard(OnGlobalLeaderboardLoaded, false);
        }
    }

    // ## Loading Callback Functions START ##

    private void OnFriendsLeaderboardLoaded(User[] users, User localUser) {

        _frinedsUsers = users;
        _localUserFriends = localUser;
        _isFriendsLeaderboardLoaded = true;

        // Only the later of the two replies draws, which is why each callback checks the other's
        // flag.
        if (_isGlobalLeaderboradLoaded) {
            InitLeaderboard();
        }
    }


    private void OnGlobalLeaderboardLoaded(User[] users, User localUser) {

        _globalUsers = users;
        _localUserGlobal = localUser;
        _isGlobalLeaderboradLoaded = true;

        if (_isFriendsLeaderboardLoaded) {
            InitLeaderboard();
        }
    }

    /// <summary>
    /// Fills the view from one stored list, and a null list deactivates the whole leaderboard
    /// instead. A row is marked as the local user when its FacebookId matches.
    /// </summary>
    private void OnLeadeBoardLoaded(User[] users, User localUser) {

        bool isLocalUserListed = false;

        if (users != null) {

            _allUsers.SetActive(true);
            _loading.SetActive(false);

            for (int i = 0; i < users.Length; ++i) {

                if (localUser != null && users[i].FacebookId == localUser.FacebookId) {
                    isLocalUserListed = true;
                }

                _leaderboardUsers[i].Init(users[i], localUser != null && users[i].FacebookId == localUser.FacebookId);
                _leaderboardUsers[i].gameObject.SetActive(true);
            }

            for (int i = users.Length; i < _leaderboardUsers.Length; ++i) {
                _leaderboardUsers[i].gameObject.SetActive(false);
            }

            // Each row takes 200 units of height, with 100 more of padding from six rows on: 5
            // users give 1000, and 6 users give 1300.
            if (users.Length >= 6) {
                _usersSlider.sizeDelta = new Vector2(_usersSlider.sizeDelta.x, users.Length * 200 + 100);
            }
            else {
                _usersSlider.sizeDelta = new Vector2(_usersSlider.sizeDelta.x, users.Length * 200);
            }

            // When the local user is already in the list, or has no score, the separate bottom row is
            // hidden and the scroll area grows by 300 to use its space.
            if (isLocalUserListed || localUser == null) {

                _localUser.gameObject.SetActive(false);

                _mask.sizeDelta = new Vector2(_mask.sizeDelta.x, 1450f);
                _slider.sizeDelta = new Vector2(_slider.sizeDelta.x, 1400f);
            }
            else {
                _localUser.Init(localUser, true);
                _localUser.gameObject.SetActive(true);

                _mask.sizeDelta = new Vector2(_mask.sizeDelta.x, 1150f);
                _slider.sizeDelta = new Vector2(_slider.sizeDelta.x, 1100f);
            }
        }
        else {
            gameObject.SetActive(false);
        }
    }

	// ## Loading Callback Functions END ##

	public void Refresh(bool friends) {
        _isFriends = friends;
        // Before both boards have arrived, the second reply draws the chosen one.
        if (_isGlobalLeaderboradLoaded && _isFriendsLeaderboardLoaded) {
            InitLeaderboard();
        }
    }

    private void InitLeaderboard() {
        if (_isFriends) {
            InitFriendsLeaderboard();
        }
        else {
            InitGlobalLeaderboard();
        }
    }

    private void InitFriendsLeaderboard() {
        OnLeadeBoardLoaded(_frinedsUsers, _localUserFriends);
    }

    private void InitGlobalLeaderboard() {
        OnLeadeBoardLoaded(_globalUsers, _localUserGlobal);
    }

    public void OpenLeaderboard() {
        // Activating the object runs OnEnable, which starts the load; without a Facebook login
        // only the login message opens.
        if (KiiManager.Instance.IsFacebook) {
            gameObject.SetActive(true);
        }
        else {
            _loginMessage.SetActive(true);
        }
    }
}
