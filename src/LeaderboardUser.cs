/*
 * Fills one leaderboard row from a User. Score and rank are written at once, while the picture
 * and, for other players, the name arrive later through FacebookHelper callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUser : MonoBehaviour {

    [SerializeField]
    private Text _nameTxt;

    [SerializeField]
    private RawImage _profilePictue;

    [SerializeField]
    private Text _highScoreTxt;

    [SerializeField]
    private Text _rankTxt;

    [SerializeField]
    private Texture _firstTexture;

    [SerializeField]
    private Color _localUserNameColor = Color.white;

    [SerializeField]
    private Color _otherUsersNameColor = Color.white;

    /// <summary>
    /// Each UI field is null-checked, so a row prefab may leave any of them unset. The local user
    /// is labelled "Me" in its own color, and no name request is made.
    /// </summary>
    public void Init(User user, bool isLocalUser = false) {

        if (_highScoreTxt) {
            _highScoreTxt.text = user.HighScore.ToString();
        }

        if (_rankTxt) {
            _rankTxt.text = user.Rank.ToString();
        }

        if (_profilePictue) {
            // The placeholder texture is shown until the profile picture arrives, and it stays if
            // the callback gets null.
            _profilePictue.texture = _firstTexture;
            FacebookHelper.Instance.GetProfilePicture(user.FacebookId, OnProfilePictureLoadedHandler);
        }

        if (_nameTxt) {
            if (!isLocalUser) {
                _nameTxt.color = _otherUsersNameColor;
                FacebookHelper.Instance.GetUserName(user.FacebookId, OnUserNameRetrievedHandler);
            }
            else {
                _nameTxt.color = _localUserNameColor;
                _nameTxt.text = "Me";
            }
        }
    }

    private void OnProfilePictureLoadedHandler(Texture texture) {
        if (texture != null) {
            _profilePictue.texture = texture;
        }
    }

    private void OnUserNameRetrievedHandler(string userName) {
        _nameTxt.text = userName;
    }
}
