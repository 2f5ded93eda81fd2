/*
 * Owns the star currency. The count is held in an ObscuredInt, shown in every score text and
 * written to PlayerData on each set. Stars spawned by CreateStar report collection here, which
 * sends them flying to the HUD star, and the count rises only when that flight ends. Purchases
 * subtract; rewarded ads and the store package add; KiiManager's new-data event overwrites the
 * count with its user data.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StarLord : MonoBehaviour
{
    public static int StarsCountLocal { get{ return PlayerData.GetInt(PlayerPrefsKeys.StarsCount); } }
    public int StarsCount { get { return _starsCount; }
        set { _starsCount = value;
            foreach (var txt in _scoreTxts)
            {
                txt.text = value.ToString();
            }
            PlayerData.SetInt(PlayerPrefsKeys.StarsCount, value);
        } 
    }
    private const int coinsForAd = 25;

    [SerializeField]
    private GameObject _starPrefab;
    [SerializeField]
    private ObscuredInt _starsCount;
    [SerializeField]
    private Purchaser _purchaser;

    [SerializeField]
    private Transform _hudStarTrans;
    [SerializeField]
    private Animator _hudStarAnim;

    [SerializeField]
    private Text[] _scoreTxts;

    private void Awake()
    {
        // Seeds the count from KiiManager's user data, and the setter also copies it to
        // PlayerData.
        StarsCount = KiiManager.Instance.MyUserData.Stars;
        foreach (var txt in _scoreTxts)
        {
            txt.text = _starsCount.ToString();
        }
        KiiManager.OnNewData.AddListener(OnNewDataHandler);
    }

    public UnityAction CreateStar(Vector3 position)
    {
        var starObj = Instantiate(_starPrefab, position, Quaternion.identity);
        var myStar = starObj.GetComponent<Star>();
        starObj.SetActive(true);
        myStar._onCollect += CollectStar;
        // Returns the star's destroy method so the caller can remove a star that was never
        // collected.
        return myStar.DestroyMe;
    }

    private void CollectStar(Star star)
    {
        star.MoveMe(_hudStarTrans.position, 1.2f, OnStarFinishedAnimation);
        // Analytics counts the star at collection time, before the flight adds it to the total.
        AnalyticsOnStarsCollected.Invoke(1);
    }

    private void OnStarFinishedAnimation()
    {
        StarsCount ++;
        _hudStarAnim.SetTrigger(AnimationManager.CollectStar);
    }

    public bool PurchaseItem(int price)
    {
        // A purchase succeeds when the price does not exceed the balance. For example, with 30
        // stars a price of 30 leaves 0, while a price of 31 returns false and changes nothing.
        if (price <= _starsCount)
        {
            StarsCount -= price;
            return true;
        }
        return false;
    }

    public void AdPurchase()
    {
        AdsManager.ShowVideoAd(OnAdWatched, OnAdSkipped);
    }

    private void OnAdWatched()
    {
        StarsCount += coinsForAd;
        KiiManager.Instance.SaveData(true);
    }

    private void OnAdSkipped()
    {

    }

    public void AddMoney(int amount)
    {
        StarsCount += amount;
    }

    public static UnityIntEvent AnalyticsOnStarsPurchased = new UnityIntEvent();
    public static UnityIntEvent AnalyticsOnStarsCollected = new UnityIntEvent();

    #region IAP 
    private void OnNewDataHandler()
    {
        StarsCount = KiiManager.Instance.MyUserData.Stars;
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event, which would otherwise keep invoking this destroyed
        // instance.
        KiiManager.OnNewData.RemoveListener(OnNewDataHandler);
    }

    public void PurchaseStars()
    {
        _purchaser.BuyProduct(StoreProduct.starsPackage, (success) => 
            {
                if(success)
                { 
                    // Success adds 1000 stars, reports them to analytics and saves through
                    // KiiManager. Failure does nothing.
                    StarsCount += 1000;
                    AnalyticsOnStarsPurchased.Invoke(1000);
                    KiiManager.Instance.SaveData(true);
                }
            });
    }
    #endregion
}
