/*
 * Keeps a string in PlayerPrefs under a hashed key, encoded so that it is not stored as plain text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SecurityPlayerPrefs
{
    private static string HashKey(string key)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(key)));
        }
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(HashKey(key), Convert.ToBase64String(Encoding.UTF8.GetBytes(value)));
    }

    public static string GetString(string key, string defaultValue)
    {
        string stored = PlayerPrefs.GetString(HashKey(key), string.Empty);
        if (stored == string.Empty)
        {
            return defaultValue;
        }

        return Encoding.UTF8.GetString(Convert.FromBase64String(stored));
    }
}
