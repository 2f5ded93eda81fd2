/*
 * A store tile for the ball skin with id _id. Clicking a selected tile does nothing. Clicking an
 * unlocked tile marks it selected and passes the id to the BallSkinCustomizer's SelectBall.
 * Clicking a locked tile only asks the customizer to unlock it. UnlockUI, SelectUI and UnSelectUI
 * change only this tile's flags and visuals, so other code calls them to reflect unlocks and
 * selection changes. The animator's select bool is reapplied on unlock and on enable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnlockableBallSkinUI : BallSkinUI, IPointerClickHandler
{

    [SerializeField]
    private Image _ball;
    [SerializeField]
    private GameObject _priceTag;
    [SerializeField]
    private GameObject _selected;
    [SerializeField]
    private int _id;
    [SerializeField]
    private BallSkinCustomizer _myBallSkinCustomizer;
    [SerializeField]
    private Animator _anim;
    [SerializeField]
    private GameObject _outline;

    private bool _isUnlocked;
    private bool _isSelected;

    public void OnPointerClick(PointerEventData eventData)
    {
        if(_isSelected)
        {
            return;
        }
        // Locked tiles only send an unlock request. The tile's own flags change only when UnlockUI
        // is called.
        if (_isUnlocked)
        {
            SelectBall();
        } else
        {
            UnlockBall();
        }
    }

    private void SelectBall()
    {
        if (_isUnlocked)
        {
            SelectUI();
            _myBallSkinCustomizer.SelectBall(_id);
        }
    }

    private void UnlockBall()
    {
        _myBallSkinCustomizer.UnlockBall(_id);
    }

    public void UnlockUI()
    {
        _isUnlocked = true;
        _priceTag.SetActive(false);
        _ball.gameObject.SetActive(true);

        // A tile marked selected while still locked gets its highlight animation once it is
        // unlocked.
        if(_isSelected)
        {
            _anim.SetBool(AnimationManager.SelectStoreBall, true);
        }
    }

    public void SelectUI()
    {
        _isSelected = true;
        _selected.SetActive(true);
        _anim.SetBool(AnimationManager.SelectStoreBall, true);
        // _outline is optional and is skipped when unassigned.
        if(_outline)
        {
            _outline.gameObject.SetActive(true);
        }
    }

    public void UnSelectUI()
    {
        _isSelected = false;
        _selected.SetActive(false);
        _anim.SetBool(AnimationManager.SelectStoreBall, false);
        if (_outline)
        {
            _outline.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Reapplied because a GameObject's Animator loses its parameter values when the object is
        // deactivated.
        if(_isSelected)
        {
            _anim.SetBool(AnimationManager.SelectStoreBall, true);
        }
    }
}
