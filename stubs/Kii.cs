// Stand-in for the Kii cloud SDK (KiiCorp.Cloud.Storage): a small working replacement held in
// this process. Users, app and user buckets, objects, queries and counts are computed from the
// stored data, kept in $GAME_DATA_DIR/cloud.json where that is set (so several devices share one
// cloud), else in memory. Every reply comes on a later frame, as over a network; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace KiiCorp.Cloud.Storage.Connector
{
    public enum Provider { FACEBOOK }
}

namespace KiiCorp.Cloud.Storage
{
    using KiiCorp.Cloud.Storage.Connector;

    public class ConflictException : Exception
    {
        public ConflictException(string message) : base(message) { }
    }

    public delegate void KiiUserCallback(KiiUser user, Exception exception);
    public delegate void KiiObjectCallback(KiiObject obj, Exception exception);
    public delegate void KiiQueryCallback<T>(KiiQueryResult<T> result, Exception exception);
    public delegate void CountCallback(KiiBucket bucket, KiiQuery query, int count, Exception exception);

    /// <summary>The cloud's data: users and buckets of objects.</summary>
    class CloudData
    {
        public class UserRecord
        {
            public string Id, Username, Password, Token, FacebookId;
        }

        public List<UserRecord> Users = new List<UserRecord>();
        public Dictionary<string, List<KeyValuePair<string, Dictionary<string, object>>>> Buckets =
            new Dictionary<string, List<KeyValuePair<string, Dictionary<string, object>>>>();
        public int Next;

        static CloudData _memory;
        static JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Runs one request on the stored data; an I/O error is the request's
        /// error.</summary>
        internal static T Use<T>(Func<CloudData, T> request)
        {
            var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(dir))
                return request(_memory ??= new CloudData());
            var file = Path.Combine(dir, "cloud.json");
            var data = File.Exists(file) ? JsonSerializer.Deserialize<CloudData>(File.ReadAllText(file), _options) : new CloudData();
            foreach (var fields in data.Buckets.Values.SelectMany(b => b).Select(o => o.Value))
                foreach (var key in fields.Keys.ToList())
                    fields[key] = fields[key] is JsonElement e && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : (object)(fields[key] as JsonElement?)?.GetString();
            var result = request(data);
            Directory.CreateDirectory(dir);
            File.WriteAllText(file, JsonSerializer.Serialize(data, _options));
            return result;
        }

        internal List<KeyValuePair<string, Dictionary<string, object>>> Bucket(string path) =>
            Buckets.TryGetValue(path, out var list) ? list : Buckets[path] = new List<KeyValuePair<string, Dictionary<string, object>>>();

        /// <summary>Answers on a later frame with the request's result or its error.</summary>
        internal static void Reply<T>(Func<CloudData, T> request, Action<T, Exception> callback)
        {
            Engine.Post(() =>
            {
                T result = default;
                Exception error = null;
                try { result = Use(request); }
                catch (Exception e) { error = e; }
                callback?.Invoke(result, error);
            });
        }
    }

    public static class Kii
    {
        public static KiiBucket Bucket(string bucketName) => new KiiBucket("app/" + bucketName);
    }

    public class KiiUser
    {
        string _id, _displayName;

        public string Username { get; private set; }

        public static KiiUser CurrentUser { get; private set; }

        public static string AccessToken { get; private set; }

        public class Builder
        {
            KiiUser _user;

            internal Builder(string identifier) => _user = new KiiUser { Username = identifier };

            public Builder SetName(string name)
            {
                _user._displayName = name;
                return this;
            }

            public KiiUser Build() => _user;
        }

        public static Builder BuilderWithIdentifier(string identifier) => new Builder(identifier);

        static KiiUser SignIn(CloudData.UserRecord record)
        {
            CurrentUser = new KiiUser { _id = record.Id, Username = record.Username };
            AccessToken = record.Token;
            return CurrentUser;
        }

        static CloudData.UserRecord NewUser(CloudData data, string username, string password, string facebookId)
        {
            var record = new CloudData.UserRecord
            {
                Id = "user-" + ++data.Next, Username = username, Password = password, FacebookId = facebookId,
                Token = Guid.NewGuid().ToString("N"),
            };
            data.Users.Add(record);
            return record;
        }

        /// <summary>A taken username answers ConflictException; else the new user is logged
        /// in.</summary>
        public void Register(string password, KiiUserCallback callback) =>
            CloudData.Reply(data =>
            {
                if (data.Users.Any(u => u.Username == Username))
                    throw new ConflictException("username already exists: " + Username);
                var record = NewUser(data, Username, password, null);
                _id = record.Id;
                return SignIn(record);
            }, (user, e) => callback(this, e));

        static void LogInWhere(Func<CloudData.UserRecord, bool> match, KiiUserCallback callback) =>
            CloudData.Reply(data => SignIn(data.Users.FirstOrDefault(match) ?? throw new Exception("unauthorized")),
                (user, e) => callback(user, e));

        public static void LogIn(string username, string password, KiiUserCallback callback) =>
            LogInWhere(u => u.Username == username && u.Password == password, callback);

        public static void LoginWithToken(string token, KiiUserCallback callback) =>
            LogInWhere(u => u.Token == token, callback);

        /// <summary>The user linked to the token's Facebook account; a new one if none is.</summary>
        public static void LoginWithFacebookToken(string accessToken, KiiUserCallback callback) =>
            CloudData.Reply(data =>
            {
                var facebookId = Facebook.Unity.AccessToken.AccountOf(accessToken) ?? throw new Exception("invalid Facebook token");
                return SignIn(data.Users.FirstOrDefault(u => u.FacebookId == facebookId) ?? NewUser(data, null, null, facebookId));
            }, (user, e) => callback(user, e));

        /// <summary>ConflictException where another user holds that Facebook account.</summary>
        public void LinkWithSocialNetwork(Dictionary<string, string> tokenData, Provider provider, KiiUserCallback callback) =>
            CloudData.Reply(data =>
            {
                // The provider argument is never read, and the token is always treated as a
                // Facebook token. The Kii SDK links whichever network the provider names.
                var facebookId = Facebook.Unity.AccessToken.AccountOf(tokenData["accessToken"]) ?? throw new Exception("invalid Facebook token");
                if (data.Users.Any(u => u.FacebookId == facebookId && u.Id != _id))
                    throw new ConflictException("Facebook account already linked");
                data.Users.First(u => u.Id == _id).FacebookId = facebookId;
                return this;
            }, (user, e) => callback(this, e));

        public KiiBucket Bucket(string bucketName) => new KiiBucket("users/" + _id + "/" + bucketName);
    }

    public class KiiBucket
    {
        internal string path;

        internal KiiBucket(string path) => this.path = path;

        public KiiObject NewKiiObject() => new KiiObject(path, null, new Dictionary<string, object>());

        public void Query(KiiQuery query, KiiQueryCallback<KiiObject> callback) =>
            CloudData.Reply(data =>
            {
                var found = data.Bucket(path).Where(o => query.Matches(o.Value));
                if (query.sortKey != null)
                    found = found.OrderByDescending(o => o.Value.TryGetValue(query.sortKey, out var v) ? Convert.ToInt64(v) : long.MinValue);
                if (query.Limit > 0)
                    found = found.Take(query.Limit);
                var result = new KiiQueryResult<KiiObject>();
                result.AddRange(found.Select(o => new KiiObject(path, o.Key, new Dictionary<string, object>(o.Value))));
                return result;
            }, (result, e) => callback(result, e));

        public void Count(KiiQuery query, CountCallback callback) =>
            CloudData.Reply(data => data.Bucket(path).Count(o => query.Matches(o.Value)),
                (count, e) => callback(this, query, count, e));
    }

    public class KiiObject
    {
        string _bucket, _id;
        Dictionary<string, object> _fields;

        internal KiiObject(string bucket, string id, Dictionary<string, object> fields)
        {
            _bucket = bucket;
            _id = id;
            _fields = fields;
        }

        public object this[string key]
        {
            get => _fields[key];
            set => _fields[key] = value;
        }

        public int GetInt(string key) => _fields.TryGetValue(key, out var v) && v != null ? Convert.ToInt32(v) : 0;

        public string GetString(string key) => _fields.TryGetValue(key, out var v) ? v as string : null;

        public void Save(KiiObjectCallback callback) => Save(true, callback);

        /// <summary>
        /// The overwrite flag is ignored here, so every save replaces the stored copy. The Kii SDK,
        /// given false, refuses the save when the copy on the server has changed since it was read.
        /// </summary>
        public void Save(bool overwrite, KiiObjectCallback callback) =>
            CloudData.Reply(data =>
            {
                var bucket = data.Bucket(_bucket);
                bucket.RemoveAll(o => o.Key == _id);
                _id ??= "object-" + ++data.Next;
                bucket.Add(new KeyValuePair<string, Dictionary<string, object>>(_id, new Dictionary<string, object>(_fields)));
                return this;
            }, (obj, e) => callback?.Invoke(this, e));

        /// <summary>Removes the object at once, as the SDK's blocking call does.</summary>
        public void Delete() => CloudData.Use(data => data.Bucket(_bucket).RemoveAll(o => o.Key == _id));
    }

    public class KiiQueryResult<T> : List<T> { }

    public class KiiClause
    {
        internal Func<Dictionary<string, object>, bool> test;

        static object Field(Dictionary<string, object> fields, string key) => fields.TryGetValue(key, out var v) ? v : null;

        public static KiiClause Equals(string key, string value) =>
            new KiiClause { test = f => value != null && object.Equals(Field(f, key), value) };

        public static KiiClause GreaterThan(string key, int value) =>
            new KiiClause { test = f => Field(f, key) is int v && v > value };

        public static KiiClause InWithStringValue(string key, params string[] values) =>
            new KiiClause { test = f => values.Contains(Field(f, key) as string) };

        public static KiiClause And(params KiiClause[] clauses) =>
            new KiiClause { test = f => clauses.All(c => c.test(f)) };

        public static KiiClause Or(params KiiClause[] clauses) =>
            new KiiClause { test = f => clauses.Any(c => c.test(f)) };
    }

    public class KiiQuery
    {
        KiiClause _clause;
        internal string sortKey;

        public int Limit { get; set; }

        public KiiQuery() { }

        public KiiQuery(KiiClause clause) => _clause = clause;

        public void SortByDesc(string key) => sortKey = key;

        internal bool Matches(Dictionary<string, object> fields) => _clause == null || _clause.test(fields);
    }
}
