/*
 * Signs the player in to Kii Cloud, keeps a per-user JSON data blob in the user's "my_data" bucket
 * and maintains a shared "Leaderboard" bucket keyed by Facebook id. Init must run first: it opens
 * the leaderboard bucket and starts FB.Init, whose callback picks a Facebook-token or device-id
 * sign-in, and that sign-in leads to loading or saving user data. The Facebook link flow
 * (FacebookLogin → OnFacebookLoggedIn → LinkFacebook → OnLinkFacebook) can switch to the
 * Facebook-owned account and merge local data into it when _isLinkAccount is set. The two
 * completion callbacks live in fields and are nulled after firing, so each request completes at
 * most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using KiiCorp.Cloud.Storage;
using KiiCorp.Cloud.Storage.Connector;
using Facebook.Unity;
using UnityEngine.Events;
using LitJson;

public class KiiManager : MonoBehaviour
{
  // Instance
  private static KiiManager _instance;
  /// <summary>
  /// Lazily finds the scene's KiiManager on first access and caches it; returns null if none exists
  /// in the scene.
  /// </summary>
  public static KiiManager Instance
  {
    get
    {
      if (_instance == null)
        _instance = FindObjectOfType<KiiManager>();

      return _instance;
    }
  }

  /// <summary>
  /// Invoked with the Kii username after a device-id registration succeeds.
  /// </summary>
  public static UnityStringEvent AnalyticsOnFacebookRegisterCheck = new UnityStringEvent();
  /// <summary>
  /// Invoked with the username when the device id is already registered, or with "Undefined" when
  /// registration fails for another reason.
  /// </summary>
  public static UnityStringEvent AnalyticsOnLoginWithoutFacebook = new UnityStringEvent();


  public bool IsFacebook { get { return _isFacebook; } }
  // User Data
  public UserData MyUserData { get { return _userData; } }

  /// <summary>
  /// Key that ties leaderboard rows to this player; set from GetMyId when Facebook is already
  /// logged in, or from the login result's user_id.
  /// </summary>
  string _userFacebookId;

  // Access Token
  [SerializeField]
  string _accessToken;
  // User Data
  [SerializeField]
  UserData _userData;
  // new user?
  bool _isNewUser = false;
  /// <summary>
  /// True while a Facebook login caused by a link conflict is running; GetUserData then merges
  /// local data into the cloud data instead of replacing it.
  /// </summary>
  bool _isLinkAccount = false;

  static UnityEvent OnDataSaved = new UnityEvent();
  /// <summary>
  /// Raised after cloud user data has been loaded or merged into _userData.
  /// </summary>
  public static UnityEvent OnNewData = new UnityEvent();

  /// <summary>
  /// Maximum rows a leaderboard query returns, so ranks run from 1 to 10.
  /// </summary>
  const int leaderboardLimit = 10;

  /// <summary>
  /// Field names used inside Kii objects; leaderboard queries and saves must agree on them.
  /// </summary>
  const string facebookIdKey = "facebookId";
  const string highScoreKey = "score";
  const string userDataKey = "data";

  bool _isFacebook = false;

  #region KII Cloud Objects

  // User
  KiiUser _user;

  // Leaderboard Bucket
  KiiBucket _leaderboard;

  // User Data Bucket
  KiiBucket _userDataBucket;

  // User Data Object
  KiiObject _userDataObject;

  #region delegates

  // OnGetLeaderboard
  UnityAction<User[]> OnLeaderboardCallback;

  UnityAction<bool> OnInitializationFinished;

  UnityAction<bool> OnLinkFacebookFinished;

  #endregion

  #endregion

  private void Awake()
  {
    // Keeps the manager alive across scene loads so pending Kii callbacks still find their state.
    DontDestroyOnLoad(gameObject);
  }


  #region Initialization

  /// <summary>
  /// The callback fires once: true when cloud data was loaded or saved, false whenever the code
  /// falls back to local data.
  /// </summary>
  public void Init(UnityAction<bool> callback)
  {
    OnInitializationFinished = callback;

    _leaderboard = Kii.Bucket("Leaderboard");
    // Sign-in continues asynchronously in OnFacebookInitialized.
    FB.Init(OnFacebookInitialized);
  }


  void Register()
  {
    // Facebook session already present: sign in to Kii with its token.
    if (_isFacebook == true)
    {
      _isLinkAccount = false;
      LoginWithFacebook();
    }
    else
    {
      // register
      _user = KiiUser.BuilderWithIdentifier(SystemInfo.deviceUniqueIdentifier).SetName(SystemInfo.deviceUniqueIdentifier).Build();
      // Uses the same fixed password as LoginWithId, so a conflict here can fall back to logging
      // in to the existing device account.
      _user.Register("123456", OnRegister);
    }
  }


  private void LoginWithFacebook()
  {
    // Requires a current Facebook access token; the result is handled by OnLoginFacebook.
    KiiUser.LoginWithFacebookToken(AccessToken.CurrentAccessToken.TokenString, OnLoginFacebook);
  }


  void LoginWithId()
  {
    KiiUser.LogIn(SystemInfo.deviceUniqueIdentifier, "123456", OnLogin);
  }

  /// <summary>
  /// Called right after registration with the token Kii holds for the new user.
  /// </summary>
  void Login(string accessToken)
  {
    KiiUser.LoginWithToken(accessToken, OnLogin);
  }

  #endregion

  #region Link Facebook

  /// <summary>
  /// Requests only the user_friends permission; the callback gets false on cancel, error or link
  /// failure, and true once linking or merging completes.
  /// </summary>
  public void FacebookLogin(UnityAction<bool> callback)
  {
    OnLinkFacebookFinished = callback;

    List<string> perms = new List<string> { "user_friends" };

    // callback OnFacebookLoggedIn
    FB.LogInWithReadPermissions(perms, OnFacebookLoggedIn);
  }

  void OnFacebookLoggedIn(ILoginResult result)
  {
    // A null result, any error text or a cancellation all count as failure.
    if (result != null && string.IsNullOrEmpty(result.Error) && !result.Cancelled)
    {
      LinkFacebook();

      print(result.RawResult);

      // Assigned after LinkFacebook starts; LinkFacebook itself reads only the access token.
      _userFacebookId = result.ResultDictionary["user_id"].ToString();
    }
    else
    {
      if (OnLinkFacebookFinished != null)
      {
        OnLinkFacebookFinished(false);
        OnLinkFacebookFinished = null;
      }
    }
  }


  void LinkFacebook()
  {
    Dictionary<string, string> tokenData = new Dictionary<string, string>();
    tokenData.Add("accessToken", AccessToken.CurrentAccessToken.TokenString);

    // Linking needs a signed-in Kii user; without one the request fails immediately.
    if (KiiUser.CurrentUser == null)
    {
      if (OnLinkFacebookFinished != null)
      {
        OnLinkFacebookFinished(false);
        OnLinkFacebookFinished = null;
      }
      return;
    }

    // The outcome, including the account-conflict case, is handled by OnLinkFacebook.
    KiiUser.CurrentUser.LinkWithSocialNetwork(tokenData, Provider.FACEBOOK, OnLinkFacebook);
  }


  #endregion

  #region Leaderboard

  /// <summary>
  /// Get Leaderboard
  /// </summary>
  /// <param name="friends">If true, get friend-only leaderboard</param>
  public void GetLeaderboard(UnityAction<User[], User> callback, bool friends = false)
  {
    if (friends)
    {
      // Fetches friend ids first, then the top rows among them and the player's rank among them,
      // and only then calls back.
      FacebookHelper.Instance.GetFriends(_userFacebookId, delegate (string[] r)
              {
                GetLeaderboardAmong(delegate (User[] users)
                        {
                          GetUserRank(delegate (User user)
                                  {
                                    callback(users, user);
                                  }, r);
                        }, r);
              });
    }
    else
    {
      // Global board: null friends means no filter on either the rows or the rank.
      GetLeaderboardAmong(delegate (User[] users)
              {
                GetUserRank(delegate (User user)
                        {
                          callback(users, user);
                        }, null);
              }, null);
    }
  }



  /// <summary>
  /// Get Leaderboard among everyone, or among friends if given
  /// </summary>
  void GetLeaderboardAmong(UnityAction<User[]> callback, string[] friends)
  {
    // query
    KiiQuery query = new KiiQuery();
    // Three cases: non-null friends with entries gives those friends plus the player; an empty
    // array gives only the player; null keeps the unfiltered query over everyone.
    if (friends != null && friends.Length > 0)
    {
      query = new KiiQuery(KiiClause.Or(KiiClause.InWithStringValue(facebookIdKey, friends),
              KiiClause.Equals(facebookIdKey, _userFacebookId)));
    }
    else if (friends != null)
    {
      query = new KiiQuery(KiiClause.Equals(facebookIdKey, _userFacebookId));
    }

    // Highest score first, so the position in the result becomes the rank.
    query.SortByDesc(highScoreKey);
    // set limit
    query.Limit = leaderboardLimit;


    _leaderboard.Query(query, delegate (KiiQueryResult<KiiObject> result, Exception e)
  {
    // failed
    if (e != null)
    {
      // On a query error the callback receives null instead of an array.
      callback(null);
      return;
    }

    // success
    User[] users = new User[result.Count];

    for (int i = 0; i < result.Count; i++)
    {
      // Rank is position plus one, so the third object returned gets rank 3.
      users[i] = new User((uint)(i + 1), (uint)result[i].GetInt(highScoreKey), result[i][facebookIdKey].ToString());
    }

    callback(users);


  });
  }


  /// <summary>
  /// Post Score
  /// </summary>
  public void PostScore(uint score, UnityAction<bool> callback)
  {
    // query
    KiiQuery query = new KiiQuery(KiiClause.Equals(facebookIdKey, _userFacebookId));
    // Only the first row stored for this Facebook id is read or updated.
    query.Limit = 1;

    _leaderboard.Query(query, delegate (KiiQueryResult<KiiObject> result, Exception e)
    {

      // failed
      if (e != null)
      {
        callback(false);
        return;
      }

      // No row yet: create one; otherwise update the existing row.
      if (result.Count == 0)
      {
        KiiObject obj = _leaderboard.NewKiiObject();

        SaveObject(obj, score, false, callback);
      }
      else
      {
        SaveObject(result[0], score, true, callback);
      }


    });
  }

  /// <summary>
  /// Always writes the Facebook id but replaces the score only on a new row or a higher score: with
  /// 120 stored, posting 100 keeps 120 and posting 150 stores 150. The object is saved either way.
  /// </summary>
  void SaveObject(KiiObject obj, uint score, bool overWrite, UnityAction<bool> callback)
  {
    obj[facebookIdKey] = _userFacebookId;
    if (!overWrite || (overWrite && score > obj.GetInt(highScoreKey)))
      obj[highScoreKey] = (int)score;

    obj.Save(overWrite, delegate (KiiObject o, Exception saveException)
    {
      if (saveException != null)
        callback(false);
      else
        callback(true);

    });
  }


  /// <summary>
  /// Get User Rank
  /// </summary>
  void GetUserRank(UnityAction<User> callback, string[] friends)
  {
    // Players not on Facebook have no leaderboard row, so the rank is null.
    if (!IsFacebook)
    {
      if (callback != null)
        callback(null);
      return;
    }

    // query to get the score
    KiiQuery myQuery = new KiiQuery(KiiClause.Equals(facebookIdKey, _userFacebookId));
    myQuery.Limit = 1;

    _leaderboard.Query(myQuery, delegate (KiiQueryResult<KiiObject> result, Exception e)
    {
      // return if failed
      if (e != null)
      {
        if (callback != null)
          callback(null);

        return;
      }

      if (result.Count == 0)
      {
        if (callback != null)
          callback(null);
        return;
      }

      // found it! count how many that have higherscore
      int highScore = result[0].GetInt(highScoreKey);
      KiiQuery query = new KiiQuery();
      // Rank is the count of strictly higher scores plus one: four higher scores give rank 5, and
      // equal scores share a rank.
      if (friends == null)
      {
        query = new KiiQuery(KiiClause.GreaterThan(highScoreKey, highScore));

      }
      else if (friends.Length <= 0)
      {
        callback(new User(1, (uint)highScore, _userFacebookId));
        return;
      }
      else
      {

        // Counts only friends with higher scores; the player's own row is not in the friend list.
        query = new KiiQuery(KiiClause.And(KiiClause.GreaterThan(highScoreKey, highScore),
                                      KiiClause.InWithStringValue(facebookIdKey, friends)));
      }

      _leaderboard.Count(query, delegate (KiiBucket b, KiiQuery q, int count, Exception e2)
      {
        if (e2 != null)
        {
          if (callback != null)
            callback(null);
          return;
        }

        if (callback != null)
          callback(new User((uint)count + 1, (uint)highScore, _userFacebookId));

      });
    });
  }

  /// <summary>
  /// Get High Score
  /// </summary>
  public void GetHighScore(UnityAction<int> callback)
  {
    // Returns 0 when not on Facebook, on a query error or when no row exists.
    if (!IsFacebook)
    {
      if (callback != null)
        callback(0);
      return;
    }

    // query to get the score
    KiiQuery query = new KiiQuery(KiiClause.Equals(facebookIdKey, _userFacebookId));
    query.Limit = 1;

    _leaderboard.Query(query, delegate (KiiQueryResult<KiiObject> result, Exception e)
    {
      // return if failed
      if (e != null || result.Count == 0)
      {
        if (callback != null)
          callback(0);
        return;
      }

      // found it!
      int score = result[0].GetInt(highScoreKey);
      if (callback != null)
        callback(score);
    });
  }

  #endregion

  #region User Data

  /// <summary>
  /// Reads the first object in the user's "my_data" bucket and settles both pending completion
  /// callbacks.
  /// </summary>
  void GetUserData(bool accumulate = false)
  {
    KiiQuery query = new KiiQuery();
    query.Limit = 1;

    _userDataBucket.Query(query, delegate (KiiQueryResult<KiiObject> result, Exception e)
    {
      // An error or an empty bucket: during a link, a query error keeps local data with CacheAll;
      // otherwise local defaults are loaded. Initialization then reports false and linking reports
      // true.
      if (e != null || result.Count < 1)
      {
        if (_isLinkAccount)
        {
          if (e != null)
          {
            _userData.CacheAll();
          }
          _isLinkAccount = false;
        }
        else
        {
          _userData.InitLocal();
        }

        if (OnInitializationFinished != null)
        {
          OnInitializationFinished(false);
          OnInitializationFinished = null;
        }
        if (OnLinkFacebookFinished != null)
        {
          OnLinkFacebookFinished(true);
          OnLinkFacebookFinished = null;
        }
      }
      else
      {
        _userDataObject = result[0];
        UserData data = DeserializeUserData(_userDataObject.GetString(userDataKey));

        // Link merge: local data plus cloud data, combined with +=, is written back to the cloud.
        if (_isLinkAccount)
        {
          _userData.InitLocal();
          _userData += data;
          SaveData(false);
          _isLinkAccount = false;

          OnNewData.Invoke();
        }
        else
        {

          _userData = data;

          // When cached offline changes were applied, SaveData pushes them and fires the callbacks
          // after the save; otherwise the callbacks fire here with success.
          if (_userData.UpdateFromCache())
          {
            SaveData(false);
          }
          else
          {
            if (OnInitializationFinished != null)
            {
              OnInitializationFinished(true);
              OnInitializationFinished = null;
            }
            if (OnLinkFacebookFinished != null)
            {
              OnLinkFacebookFinished(true);
              OnLinkFacebookFinished = null;
            }
          }

          OnNewData.Invoke();
        }
      }

    });
  }

  /// <summary>
  /// save user data to cloud
  /// </summary>
  /// <param name="local">if true, save local data </param>
  public void SaveData(bool local = true)
  {
    // The bucket is fetched lazily; with no signed-in user, changes are cached and the callbacks
    // fire.
    if (_userDataBucket == null)
    {
      if (KiiUser.CurrentUser != null)
        _userDataBucket = KiiUser.CurrentUser.Bucket("my_data");
      else
      {
        _userData.CacheChanges();


        if (OnInitializationFinished != null)
        {
          OnInitializationFinished(false);
          OnInitializationFinished = null;
        }
        if (OnLinkFacebookFinished != null)
        {
          OnLinkFacebookFinished(true);
          OnLinkFacebookFinished = null;
        }

        return;
      }
    }

    if (_userDataObject != null)
    {
      UserData data = new UserData();
      // local true uploads freshly initialised local data; false uploads the in-memory _userData.
      if (local)
      {
        data.InitLocal();
      }
      else
      {
        data = _userData;
      }

      _userDataObject[userDataKey] = SerializeUserData(data);

      _userDataObject.Save(delegate (KiiObject obj, Exception e)
     {
       if (e != null)
       {
         _userData.CacheChanges();


         if (OnInitializationFinished != null)
         {
           OnInitializationFinished(false);
           OnInitializationFinished = null;
         }
         if (OnLinkFacebookFinished != null)
         {
           OnLinkFacebookFinished(true);
           OnLinkFacebookFinished = null;
         }

         return;
       }

       // Reloads from the saved object so memory matches the cloud, then clears the offline cache.
       _userData = DeserializeUserData(obj.GetString(userDataKey));
       
       _userData.DeleteCache();

       if (OnInitializationFinished != null)
       {
         OnInitializationFinished(true);
         OnInitializationFinished = null;
       }
       if (OnLinkFacebookFinished != null)
       {
         OnLinkFacebookFinished(true);
         OnLinkFacebookFinished = null;
       }
     });
    }
    else
    {
      // No object in memory yet: find the bucket's first object or create one, then re-enter
      // SaveData, which now takes the branch above.
      KiiQuery query = new KiiQuery();
      query.Limit = 1;

      _userDataBucket.Query(query, delegate (KiiQueryResult<KiiObject> result, Exception e)
      {
        if (e != null)
        {
          // A failed lookup caches the changes for a later attempt.
          _userData.CacheChanges();

          if (OnInitializationFinished != null)
          {
            OnInitializationFinished(false);
            OnInitializationFinished = null;
          }
          if (OnLinkFacebookFinished != null)
          {
            OnLinkFacebookFinished(true);
            OnLinkFacebookFinished = null;
          }
        }
        else if (result.Count < 1)
        {
          _userData.InitLocal();

          _userDataObject = _userDataBucket.NewKiiObject();

          _userDataObject[userDataKey] = SerializeUserData(_userData);

          _userData.DeleteCache();
          
          // The new object is not stored yet; this call saves it through the existing-object
          // branch.
          SaveData(false);
        }
        else
        {
          _userDataObject = result[0];
          // Keeps the caller's local flag now that the object is known.
          SaveData(local);
        }

      });
    }
  }

  /// <summary>
  /// Pretty-printed LitJson text stored in the "data" field and read back by DeserializeUserData.
  /// </summary>
  string SerializeUserData(UserData data)
  {
    JsonWriter writer = new JsonWriter();
    writer.PrettyPrint = true;
    JsonMapper.ToJson(data, writer);
    return writer.ToString();
  }

  UserData DeserializeUserData(string data)
  {
    return JsonMapper.ToObject<UserData>(data);
  }

  #endregion

  #region KII callbacks

  // OnRegister
  void OnRegister(KiiUser user, Exception e)
  {
    if (e != null)
    {

      // A conflict means this device id is already registered, so log in to that account instead.
      if (e is ConflictException)
      {
        AnalyticsOnLoginWithoutFacebook.Invoke(user.Username);
        LoginWithId();
      }
      else
      {
        Debug.Log("registered with an error " + e.Message);
        _userData = new UserData();
        _userData.InitLocal();
        AnalyticsOnLoginWithoutFacebook.Invoke("Undefined");
        if (OnInitializationFinished != null)
        {
          OnInitializationFinished(false);
          OnInitializationFinished = null;
        }

      }
    }
    else
    {
      // Makes OnLogin create a fresh data object instead of querying an empty bucket.
      _isNewUser = true;

      AnalyticsOnFacebookRegisterCheck.Invoke(user.Username);

      // Uses the access token Kii holds after the successful registration.
      Login(KiiUser.AccessToken);
    }
  }

  // On Facebook Login
  void OnLoginFacebook(KiiUser user, Exception e)
  {
    if (e != null)
    {
      _userData.InitLocal();

      // Outside a link, start from fresh local data; during a link, keep the current data cached
      // for later.
      if (!_isLinkAccount)
      {
        _userData = new UserData();
        _userData.InitLocal();
      }
      else
      {
        _isLinkAccount = false;
        _userData.CacheAll();
      }

      if (OnLinkFacebookFinished != null)
      {
        OnLinkFacebookFinished(false);
        OnLinkFacebookFinished = null;
      }
      if (OnInitializationFinished != null)
      {
        OnInitializationFinished(false);
        OnInitializationFinished = null;
      }
    }
    else
    {
      // Facebook sign-in succeeded: use this account's bucket and load its data.
      _isFacebook = true;

      _userDataBucket = KiiUser.CurrentUser.Bucket("my_data");
      
      GetUserData();
    }
  }


  // OnLogin
  void OnLogin(KiiUser user, Exception e)
  {
    // Starts from a fresh UserData whether or not login succeeded.
    _userData = new UserData();
    if (e != null)
    {
      _userData.InitLocal();

      if (OnInitializationFinished != null)
      {
        OnInitializationFinished(false);
        OnInitializationFinished = null;
      }
    }
    else
    {
      _userDataBucket = KiiUser.CurrentUser.Bucket("my_data");

      // A just-registered user has no cloud object yet, so one is created from local data;
      // OnUserDataSaved reports the result.
      if (_isNewUser)
      {
        _userData.InitLocal();

        _userDataObject = _userDataBucket.NewKiiObject();

        _userDataObject[userDataKey] = SerializeUserData(_userData);

        _userDataObject.Save(OnUserDataSaved);

        _userData.DeleteCache();

        _isNewUser = false;
      }
      else
      {
        GetUserData();
      }
    }
  }

  void OnLinkFacebook(KiiUser user, Exception e)
  {
    if (e != null)
    {
      // The Facebook account already belongs to another Kii user: remove this user's data object,
      // sign in as the Facebook user and flag a merge for GetUserData.
      if (e is ConflictException)
      {
        if (_userDataObject != null)
          _userDataObject.Delete();
        
        LoginWithFacebook();
        
        _isLinkAccount = true;
        
        return;
      }
      else
      {
        if (OnLinkFacebookFinished != null)
        {
          OnLinkFacebookFinished(false);
          OnLinkFacebookFinished = null;
        }
      }
    }
    else
    {
      // Linked in place; the current account now counts as a Facebook account.
      _isFacebook = true;

      if (OnLinkFacebookFinished != null)
      {
        OnLinkFacebookFinished(true);
        OnLinkFacebookFinished = null;
      }
    }
  }

  #endregion

  #region FB callback

  void OnFacebookInitialized()
  {
    // Fetch the player's Facebook id before registering so leaderboard calls have their key.
    if (FB.IsLoggedIn)
    {
      // user is already logged in
      _isFacebook = true;
      
      FacebookHelper.Instance.GetMyId(delegate(string r)
              {
                _userFacebookId = r;
                
                Register();
              });
    }
    else
    {
      Register();
    }

  }

  /// <summary>
  /// Initialization succeeds only if the new user's data object saved without error.
  /// </summary>
  void OnUserDataSaved(KiiObject userData, Exception e)
  {
    if (OnInitializationFinished != null)
    {
      OnInitializationFinished(e == null);
      OnInitializationFinished = null;
    }
  }

  #endregion
}
