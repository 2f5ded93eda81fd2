// Stand-in for the anti-cheat library (CodeStage.AntiCheat.ObscuredTypes), a small replacement:
// ObscuredInt keeps its value masked in memory, ObscuredPrefs stores every value masked through
// PlayerPrefs. See README.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        int _key, _masked;

        ObscuredInt(int value)
        {
            _key = System.Random.Shared.Next();
            _masked = value ^ _key;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);

        public static implicit operator int(ObscuredInt value) => value._masked ^ value._key;

        public override string ToString() => ((int)this).ToString();
    }

    /// <summary>Get after Set gives the value back; an absent key gives 0, false, 0f or "".</summary>
    public static class ObscuredPrefs
    {
        const string Mask = "obscured";

        static string Apply(string text)
        {
            var chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                chars[i] = (char)(chars[i] ^ Mask[i % Mask.Length]);
            return new string(chars);
        }

        static void Set(string key, string value) =>
            PlayerPrefs.SetString(key, Convert.ToBase64String(Encoding.UTF8.GetBytes(Apply(value))));

        static string Get(string key) =>
            PlayerPrefs.HasKey(key) ? Apply(Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(key)))) : null;

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static int GetInt(string key) => Get(key) is string v ? int.Parse(v) : 0;

        public static void SetBool(string key, bool value) => SetInt(key, value ? 1 : 0);

        public static bool GetBool(string key) => GetInt(key) != 0;

        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));

        public static float GetFloat(string key) => Get(key) is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : 0f;

        public static void SetString(string key, string value) => Set(key, value);

        public static string GetString(string key) => Get(key) ?? "";

        public static bool HasKey(string key) => PlayerPrefs.HasKey(key);

        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
    }
}
