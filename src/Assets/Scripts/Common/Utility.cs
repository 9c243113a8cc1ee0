/*
 * Small static helpers for hex colors, platform checks and time, plus a table of color strings and
 * extension methods for dictionaries and strings.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 通用工具
/// </summary>
public static class Utility
{
    /// <summary>
    /// "RRGGBB" 转颜色
    /// </summary>
    public static Color HexToColor(string hex)
    {
        // A leading # is dropped, then digits are read in pairs. For example, "F22425" gives r =
        // 0xF2 / 255 ≈ 0.95. An optional fourth pair is alpha, otherwise alpha is 1. Fewer than
        // six digits makes Substring throw.
        hex = hex.TrimStart('#');
        float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
        float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
        float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
        float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
        return new Color(r, g, b, a);
    }

    public static bool IsEditor()
    {
        return Application.isEditor;
    }

    public static bool IsAndroid()
    {
        return false;
    }

    public static bool IsIOS()
    {
        return false;
    }

    /// <summary>
    /// 当前时间戳(秒)
    /// </summary>
    public static long GetNowTime(bool isUtc = true)
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// 本地时间
    /// </summary>
    public static string GetLocalTimeStr()
    {
        // 24-hour clock in the device's local zone, hours and minutes only, e.g. "21:05".
        return DateTime.Now.ToString("HH:mm");
    }
}

/// <summary>
/// 颜色值
/// </summary>
public static class ColorUtils
{
    /// <summary>
    /// Written without #, in the six-digit form HexToColor reads.
    /// </summary>
    public static string greenHex = "02E702";
    public static string redHex = "F22425";
    public static string whiteHex = "FFFFFF";
    public static string yellowHex = "FEFE00";
}

/// <summary>
/// 扩展方法
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// Gives defaultValue instead of throwing when the key is absent.
    /// </summary>
    public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
    {
        return dict.TryGetValue(key, out TValue value) ? value : defaultValue;
    }

    public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
    {
        // The indexer adds a new key or overwrites an existing one, so a duplicate key does not
        // throw.
        dict[key] = value;
    }

    /// <summary>
    /// 16位MD5
    /// </summary>
    public static string GetMD5_16(this string str)
    {
        // Hashes the UTF-8 bytes and keeps bytes 4 to 11 of the 16-byte digest. These become 16
        // uppercase hex characters once the dashes are removed.
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(str));
        return BitConverter.ToString(hash, 4, 8).Replace("-", "");
    }
}
