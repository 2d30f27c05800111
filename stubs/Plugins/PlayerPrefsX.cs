// Replacement of PlayerPrefsX (ArrayPrefs2, a Unify wiki script): bools and arrays kept in PlayerPrefs.
using System;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }

    public static bool GetBool(string name) { return PlayerPrefs.GetInt(name) == 1; }

    public static bool SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
        return true;
    }

    public static int[] GetIntArray(string key)
    {
        string s = PlayerPrefs.GetString(key);
        return s.Length == 0 ? new int[0] : s.Split(',').Select(int.Parse).ToArray();
    }

    // Each item is escaped so that commas inside it survive.
    public static bool SetStringArray(string key, string[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values.Select(Uri.EscapeDataString)));
        return true;
    }

    public static string[] GetStringArray(string key)
    {
        string s = PlayerPrefs.GetString(key);
        return s.Length == 0 ? new string[0] : s.Split(',').Select(Uri.UnescapeDataString).ToArray();
    }
}
