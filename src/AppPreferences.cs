/*
 * Typed wrappers over Unity's PlayerPrefs. Each loader reads the stored value when the key exists.
 * Otherwise it writes the default under that key and returns it, so later calls find the key and
 * get the same value even if a different default is passed.
 */
using UnityEngine;
using System;

public class AppPreferences : MonoBehaviour
{
    public string LoadStringPref(string key, string defaultValue)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }
        else
        {
            PlayerPrefs.SetString(key, defaultValue);
            return defaultValue;
        }
    }

    public int LoadIntPref(string key, int defaultValue)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key);
        }
        else
        {
            PlayerPrefs.SetInt(key, defaultValue);
            return defaultValue;
        }
    }

    public float LoadFloatPref(string key, float defaultValue)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetFloat(key);
        }
        else
        {
            PlayerPrefs.SetFloat(key, defaultValue);
            return defaultValue;
        }
    }

    public bool LoadBoolPref(string key, bool defaultValue)
    {
        if (PlayerPrefs.HasKey(key))
        {
            // Bools are stored as ints: false as 0 and true as 1. Any nonzero stored int reads
            // back as true.
            return Convert.ToBoolean(PlayerPrefs.GetInt(key));
        }
        else
        {
            PlayerPrefs.SetInt(key, Convert.ToInt32(defaultValue));
            return defaultValue;
        }
    }
}
