// Stand-in for EncryptedPlayerPrefs and the PelvovelGuard/NorionGuard CSecureVar anti-cheat holders: values go through PlayerPrefs with an MD5 check made from the keys.
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    public static string[] keys;

    private const string CheckSuffix = "__c";

    private static string Check(string key, string value)
    {
        string secret = keys == null ? "" : string.Join("", keys);
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(key + value + secret));
        StringBuilder hex = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }

    private static bool Checks(string key, string value)
    {
        return PlayerPrefs.GetString(key + CheckSuffix, "") == Check(key, value);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.SetString(key + CheckSuffix, Check(key, value.ToString()));
    }

    public static int GetInt(string key, int defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        int value = PlayerPrefs.GetInt(key, defaultValue);
        return Checks(key, value.ToString()) ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.SetString(key + CheckSuffix, Check(key, value));
    }

    public static string GetString(string key, string defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        string value = PlayerPrefs.GetString(key, defaultValue);
        return Checks(key, value) ? value : defaultValue;
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.DeleteKey(key + CheckSuffix);
    }
}

namespace PelvovelGuard
{
    public class CSecureVar<T>
    {
        private T value;

        public CSecureVar()
        {
        }

        public CSecureVar(T value)
        {
            this.value = value;
        }

        public T Get()
        {
            return value;
        }

        public void Set(T value)
        {
            this.value = value;
        }
    }
}

namespace NorionGuard
{
    public class CSecureVar<T>
    {
        private T value;

        public T Get()
        {
            return value;
        }

        public void Set(T value)
        {
            this.value = value;
        }
    }
}
