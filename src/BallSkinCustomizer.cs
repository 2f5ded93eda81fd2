/*
 * Manages ball skins: which are unlocked, which is selected, and applying the selected sprite and
 * trail gradient to the ball. The selected index is persisted through PlayerData. The unlocked
 * flags are persisted through the nested PlayerPrefsBoolArray, which stores one int per flag plus
 * a count. Awake restores the selection and syncs the flags with the ball list in KiiManager's
 * user data, and it syncs again each time KiiManager.OnNewData fires. UnlockBall spends stars
 * through StarLord; on success it selects the skin, records the flag, reports the unlock and saves
 * the user data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BallSkinCustomizer : MonoBehaviour
{
    [Serializable]
    public class BallSkin
    {
        public Sprite _ballSprite;
        public Gradient _trailGrad;
    }

    [Serializable]
    public class UnlockableBallSkin
    {
        [SerializeField]
        BallSkin _myBallSkin;
        [SerializeField]
        UnlockableBallSkinUI _mySkinUI;
        [SerializeField]
        int _price;

        public Sprite BallSprite { get => _myBallSkin._ballSprite; }
        public Gradient TrailGradiant { get => _myBallSkin._trailGrad; }
        public int Price { get => _price; }

        public void Unlock() => _mySkinUI.UnlockUI();


        public void Select() => _mySkinUI.SelectUI();
        public void UnSelect() => _mySkinUI.UnSelectUI();
    }

    int _currentSkin;
    [SerializeField]
    UnityEvent OnSkinChanged;
    [SerializeField]
    UnlockableBallSkin[] _skins;
    [SerializeField]
    SpriteRenderer _ballRenderer;
    [SerializeField]
    TrailRenderer _ballTrail;
    [SerializeField]
    GameObject _starsShop;
    [SerializeField]
    StarLord _myStarLord;
    public static UnityIntEvent AnalyticsOnSkinUnlocked = new UnityIntEvent();
    PlayerPrefsBoolArray _isSkinUnlocked;

    public int CurrentSkin
    {
        get => _currentSkin;
        // Setting the value also persists it, so the selection survives a restart.
        set
        {
            _currentSkin = value;
            PlayerData.SetInt(PlayerPrefsKeys.CurrentSkinNum, _currentSkin);
        }
    }
    private void Awake()
    {
        _currentSkin = PlayerData.GetInt(PlayerPrefsKeys.CurrentSkinNum);
        // The stored index must lie within the _skins array.
        _skins[_currentSkin].Select();
        CustomizeBall();
        _isSkinUnlocked = new PlayerPrefsBoolArray(PlayerPrefsKeys.IsUnlockedSkinArray);
        OnNewDataHandler();
        KiiManager.OnNewData.AddListener(OnNewDataHandler);
    }

    private void OnDestroy()
    {
        KiiManager.OnNewData.RemoveListener(OnNewDataHandler);
    }

    private void OnNewDataHandler()
    {
        var ballList = KiiManager.Instance.MyUserData.Balls;
        // With no stored flags, or no ball list in the user data, the flags are rebuilt so that
        // only skin 0 is unlocked.
        if (_isSkinUnlocked.Count <= 0 || ballList == null || ballList.Count == 0)
        {
            SetupisUnlockedArray();
        }
        else
        {
            // Skins added since the flags were stored get a flag too.
            while (_isSkinUnlocked.Count < _skins.Length)
            {
                _isSkinUnlocked.Add(false);
            }
            for (int i = 0; i < _skins.Length; i++)
            {
                // Skin 0 is always unlocked; every other flag mirrors whether its index is in the
                // user's ball list, so a list of 2 and 5 unlocks skins 0, 2 and 5.
                _isSkinUnlocked[i] = ballList.Contains(i) || i == 0;
            }
        }
        // This loop only unlocks UI for set flags; it never locks any.
        for (int i = 0; i < _skins.Length; i++)
        {
            if (_isSkinUnlocked[i])
            {
                _skins[i].Unlock();
            }
        }
    }
    public static List<int> GetCurrentUnlockedBalls()
    {
        // Reads the same persisted key as the instance array, so it works without an instance; for
        // example, flags true, false, true return 0 and 2.
        PlayerPrefsBoolArray _isSkinUnlocked = new PlayerPrefsBoolArray(PlayerPrefsKeys.IsUnlockedSkinArray);
        var myList = new List<int>();
        for (int i = 0; i < _isSkinUnlocked.Count; i++)
        {
            if (_isSkinUnlocked[i])
            {
                myList.Add(i);
            }
        }
        return myList;
    }

    void CustomizeBall()
    {
        _ballRenderer.sprite = _skins[_currentSkin].BallSprite;
        print(_skins[_currentSkin].BallSprite.name);
        _ballTrail.colorGradient = _skins[_currentSkin].TrailGradiant;
    }
    /// <summary>
    /// Rebuilds the flags as true for skin 0, followed by false for each remaining skin.
    /// </summary>
    public void SetupisUnlockedArray()
    {
        _isSkinUnlocked.Clear();
        _isSkinUnlocked.Add(true);
        for (int i = 0; i < _skins.Length - 1; i++)
        {
            _isSkinUnlocked.Add(false);
        }
    }
    public void UnlockBall(int id)
    {
        // PurchaseItem decides whether the price can be paid; if it fails, the stars shop is
        // opened instead.
        if (_myStarLord.PurchaseItem(_skins[id].Price))
        {
            _skins[id].Unlock();
            _skins[id].Select();
            SelectBall(id);
            _isSkinUnlocked[id] = true;
            AnalyticsOnSkinUnlocked.Invoke(id);
            KiiManager.Instance.SaveData(true);
        }
        else
        {
            _starsShop.SetActive(true);
        }
    }
    public void SelectBall(int id)
    {

        // The old skin's UI is unselected before CurrentSkin changes, because its index is
        // replaced afterwards.
        _skins[_currentSkin].UnSelect();
        CurrentSkin = id;
        CustomizeBall();
        OnSkinChanged.Invoke();
    }

    /// <summary>
    /// Stores a bool list in PlayerData. The count is kept under key + "count_bool", and each
    /// element is kept as 1 or 0 under key + index + "bool". For key K, the third element is stored
    /// under K2bool.
    /// </summary>
    public class PlayerPrefsBoolArray
    {
        private string _key;

        private int _count;

        public PlayerPrefsBoolArray(string key)
        {
            _key = key;
            _count = PlayerData.GetInt(_key + "count_bool");
        }
        public int Count
        {
            get => _count;
            private set
            {
                _count = value;
                PlayerData.SetInt(_key + "count_bool", _count);
            }
        }
        public bool this[int index]
        {
            get
            {
                // Indexes at or past Count throw IndexOutOfRangeException.
                if (index >= _count)
                    throw new IndexOutOfRangeException();
                return PlayerData.GetInt(_key + index + "bool") > 0;
            }

            set
            {
                if (index >= _count)
                    throw new IndexOutOfRangeException();
                PlayerData.SetInt(_key + index + "bool", value ? 1 : 0);
            }
        }
        public void Add(bool value)
        {
            // Count is raised first, so the indexer's bounds check accepts the new last index.
            Count++;
            this[_count - 1] = value;
        }
        public void RemoveAt(int index)
        {
            // Later elements shift down one place, then the key of the now-duplicated last element
            // is deleted.
            for (int i = index; i < _count - 1; i++)
                this[i] = this[i + 1];
            PlayerData.DeleteKey(_key + (_count - 1) + "bool");
            Count--;

        }
        public void Clear()
        {
            for (int i = 0; i < _count; i++)
                PlayerData.DeleteKey(_key + i + "bool");
            PlayerData.DeleteKey(_key + "count_bool");
            // Setting Count writes the count key again, as 0, after it was deleted above.
            Count = 0;
        }
    }
}
