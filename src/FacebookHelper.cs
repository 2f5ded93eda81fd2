/*
 * Turns Facebook SDK Graph requests into callbacks for a user's name, id and friend ids, and
 * downloads a profile picture in a coroutine. Each request reports failure through the same
 * callback: an empty string for the name, and null for the id, the friend list and the picture.
 * Callers must therefore handle both outcomes from a single callback.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class FacebookHelper : MonoBehaviour {

    private static FacebookHelper _instance;

    /// <summary>
    /// Searches the scene on every access, and yields null when no FacebookHelper exists.
    /// </summary>
    public static FacebookHelper Instance { get { return FindObjectOfType<FacebookHelper>(); } }


    public void GetUserName(string id, UnityAction<string> callback) {
        FB.API(id + "/?fields=name", HttpMethod.GET, (IGraphResult r) => {

            // A result counts as success only with no error, no cancellation and the requested
            // field present.
            if (string.IsNullOrEmpty(r.Error) && !r.Cancelled && r.ResultDictionary.ContainsKey("name")) {
                callback(r.ResultDictionary["name"].ToString());
            }
            else {
                callback(string.Empty);
            }

        });
    }


    public void GetProfilePicture(string id, UnityAction<Texture2D> callback) {
        StartCoroutine(UserImage(id, callback));
    }

    public void GetFriends(string id, UnityAction<string[]> callback) {

        FB.API(id+"/friends", HttpMethod.GET, (IGraphResult r) => {

            if (string.IsNullOrEmpty(r.Error) && !r.Cancelled && r.ResultDictionary.ContainsKey("data")) {
                // The friends edge holds a list of entries, each with an id. Only the ids are
                // copied, in list order.
                List<object> data = r.ResultDictionary["data"] as List<object>;

                string[] friendIds = new string[data.Count];

                for (int i = 0; i < data.Count; i++) {
                    friendIds[i] = ((Dictionary<string, object>)data[i])["id"].ToString();                
                }

                if (callback != null) {
                    callback(friendIds);
                }


            }
            else {
                if (callback != null) {
                    callback(null);
                }
            }
        });
    }
    public void GetMyId(UnityAction<string> callback) {

        FB.API("me/?fields=id", HttpMethod.GET, (IGraphResult r) => {

            if (string.IsNullOrEmpty(r.Error) && !r.Cancelled && r.ResultDictionary.ContainsKey("id")) {
                callback(r.ResultDictionary["id"].ToString());
            }
            else {
                if (callback != null) {
                    callback(null);
                }
            }

        });

    }

    private IEnumerator UserImage(string id, UnityAction<Texture2D> callback) {
        // Requests the large picture size for the given id.
        string url = "https://graph.facebook.com/" + id + "/picture?type=large";
        WWW www = new WWW(url);

        Texture2D textFb2 = new Texture2D(128, 128, TextureFormat.DXT1, false);
        yield return www;
        // On a download error the callback gets null, and the pre-made texture is left unused.
        if (!string.IsNullOrEmpty(www.error)) {
            if (callback != null) {
                callback(null);
            }
        }
        else {
            www.LoadImageIntoTexture(textFb2);

            if (callback != null) {
                callback(textFb2);
            }
        }
        // Runs after either callback, so the request is disposed on both paths.
        www.Dispose();
    }
}
