// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service that is not rebuilt: the login
// dialog signs in as the account $FACEBOOK_ID (unset: the dialog is cancelled), the login is kept
// in the device's PlayerPrefs, and FB.API answers from the accounts file
// $GAME_DATA_DIR/facebook.json. Replies come on a later frame; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult => JsonSerializer.Serialize(ResultDictionary);
    }

    public class AccessToken
    {
        const string LoginKey = "facebook_login";
        const string TokenPrefix = "facebook-token-";

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        /// <summary>The token of the account signed in on this device, or null.</summary>
        public static AccessToken CurrentAccessToken =>
            PlayerPrefs.GetString(LoginKey) is string id && id != "" ? new AccessToken { UserId = id, TokenString = TokenPrefix + id } : null;

        internal static void SignIn(string id) => PlayerPrefs.SetString(LoginKey, id);

        /// <summary>Which account a token belongs to: what the cloud asks the sign-in service.</summary>
        internal static string AccountOf(string token) =>
            token != null && token.StartsWith(TokenPrefix) ? token.Substring(TokenPrefix.Length) : null;
    }

    public static class FB
    {
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        public static void Init(InitDelegate onInitComplete) => Engine.Post(() => onInitComplete());

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var id = Environment.GetEnvironmentVariable("FACEBOOK_ID");
            Engine.Post(() =>
            {
                if (string.IsNullOrEmpty(id))
                {
                    callback(new Result { Error = "login cancelled", Cancelled = true });
                    return;
                }
                AccessToken.SignIn(id);
                callback(new Result { ResultDictionary = { ["user_id"] = id, ["access_token"] = AccessToken.CurrentAccessToken.TokenString } });
            });
        }

        class Account
        {
            public string id, name;
            public string[] friends = new string[0];
        }

        static Account[] Accounts()
        {
            var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            var file = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "facebook.json");
            return file != null && File.Exists(file)
                ? JsonSerializer.Deserialize<Account[]>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true })
                : new Account[0];
        }

        /// <summary>Answers "me/?fields=id", "&lt;id&gt;/?fields=name" and "&lt;id&gt;/friends";
        /// an unknown id has no name and no friends.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Engine.Post(() =>
            {
                var result = new Result();
                var id = query.Split('/')[0];
                if (id == "me")
                    id = AccessToken.CurrentAccessToken?.UserId;
                var account = Accounts().FirstOrDefault(a => a.id == id);
                if (id == null)
                    result.Error = "not logged in";
                else if (query.EndsWith("fields=id"))
                    result.ResultDictionary["id"] = id;
                else if (query.EndsWith("fields=name") && account?.name != null)
                    result.ResultDictionary["name"] = account.name;
                else if (query.EndsWith("/friends"))
                    result.ResultDictionary["data"] = (account?.friends ?? new string[0])
                        .Select(f => (object)new Dictionary<string, object> { ["id"] = f }).ToList();
                callback(result);
            });
        }
    }
}
