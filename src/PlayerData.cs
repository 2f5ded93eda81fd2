/*
 * Static wrappers around ObscuredPrefs that append Profiles.ID to each single-value key, so each
 * profile reads and writes its own copies. The int-array helpers instead store a length under
 * key+"count" and each element under the key plus its index.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PlayerData : MonoBehaviour
{
    public static bool GetBool(string key)
    {
        return ObscuredPrefs.GetBool(key + Profiles.ID);
    }

    public static int GetInt(string key)
    {
        return ObscuredPrefs.GetInt(key + Profiles.ID);
    }

    public static float GetFloat(string key)
    {
        return ObscuredPrefs.GetFloat(key + Profiles.ID);
    }

    public static string GetString(string key)
    {
        return ObscuredPrefs.GetString(key + Profiles.ID);
    }

    public static void SetBool(string key, bool value)
    {
        ObscuredPrefs.SetBool(key + Profiles.ID, value);
    }

    public static void SetInt(string key, int value)
    {
        ObscuredPrefs.SetInt(key + Profiles.ID, value);
    }

    public static void SetFloat(string key, float value)
    {
        ObscuredPrefs.SetFloat(key + Profiles.ID, value);
    }

    public static void SetString(string key, string value)
    {
        ObscuredPrefs.SetString(key + Profiles.ID, value);
    }

    public static void DeleteKey(string key)
    {
        ObscuredPrefs.DeleteKey(key + Profiles.ID);
    }

    public static void AddInt(string key, int value)
    {
        // Appends one element: with a stored count of 2, AddInt("s", 7) writes "s2" = 7 and then
        // sets "scount" to 3.
        int count = ObscuredPrefs.GetInt(key + "count");
        ObscuredPrefs.SetInt(key + count, value);
        ObscuredPrefs.SetInt(key + "count", ++count);
    }

    public static int[] GetIntArray(string key)
    {

        int count = ObscuredPrefs.GetInt(key + "count");
        // A stored count of zero gives an empty array; otherwise elements are read from key+0 up
        // to key+(count-1).
        int[] arr = new int[count];
        for (int i = 0; i < count; i++)
        {
            arr[i] = ObscuredPrefs.GetInt(key + i);
        }
        return arr;
    }

    public static void DeleteArray(string key)
    {
        int count = ObscuredPrefs.GetInt(key + "count");
        for (int i = 0; i < count; i++)
        {
            ObscuredPrefs.DeleteKey(key + i);
        }
        // The count is removed last, after all the element keys it indexed are gone.
        ObscuredPrefs.DeleteKey(key + "count");
    }

    public static bool HasKey(string key)
    {
        return ObscuredPrefs.HasKey(key);
    }
}
