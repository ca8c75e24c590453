/*
 * Reads loosely typed JSON values. ConvertToInt32 and ConvertToString do the conversion, and the
 * dictionary and list extensions look a value up by key or index and pass it through them, so an
 * unconvertible value also falls back to the caller's default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Conversions of the server's JSON values (numbers, strings, lists, dictionaries). Each read is
    /// safe on a null receiver, a missing key or a short list, and gives the default there.
    /// </summary>
    public static class Utility
    {
        public static int ConvertToInt32(object value, int defaultValue = 0)
        {
            if (value == null)
            {
                return defaultValue;
            }
            // A string is parsed rather than converted, so "2.5" or "abc" give the default instead
            // of a rounded number.
            if (value is string)
            {
                int parsed;
                return int.TryParse((string)value, out parsed) ? parsed : defaultValue;
            }
            // Other values go through Convert, which rounds a fraction to the nearest even integer
            // (2.5 gives 2, 3.5 gives 4); a value it cannot take, or one beyond the int range,
            // throws and becomes the default.
            try
            {
                return Convert.ToInt32(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static string ConvertToString(object value, string defaultValue = "")
        {
            // The invariant culture writes a double such as 1.5 as "1.5" on every device, and
            // PlayerInfo2 parses reload back from that form.
            return value == null ? defaultValue : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static long GetUnixTime(DateTime time)
        {
            // Whole seconds since the Unix epoch, with the fraction cut off: 1970-01-01 00:01:30.9
            // gives 90.
            return (long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static void SetActive(Component target, bool active)
        {
            target.gameObject.SetActive(active);
        }

        public static int GetIntValue(this Dictionary<string, object> dict, string key, int defaultValue = 0)
        {
            object value;
            return dict != null && dict.TryGetValue(key, out value) ? ConvertToInt32(value, defaultValue) : defaultValue;
        }

        public static string GetStringValue(this Dictionary<string, object> dict, string key, string defaultValue = "")
        {
            object value;
            return dict != null && dict.TryGetValue(key, out value) ? ConvertToString(value, defaultValue) : defaultValue;
        }

        public static List<object> GetListValue(this Dictionary<string, object> dict, string key)
        {
            object value;
            // A value under the key that is not a list gives null, the same as a missing key.
            return dict != null && dict.TryGetValue(key, out value) ? value as List<object> : null;
        }

        public static int GetIntValue(this List<object> list, int index, int defaultValue = 0)
        {
            return list != null && index < list.Count ? ConvertToInt32(list[index], defaultValue) : defaultValue;
        }

        public static string GetStringValue(this List<object> list, int index, string defaultValue = "")
        {
            return list != null && index < list.Count ? ConvertToString(list[index], defaultValue) : defaultValue;
        }

        public static List<object> GetListValue(this List<object> list, int index)
        {
            return list != null && index < list.Count ? list[index] as List<object> : null;
        }
    }
}
