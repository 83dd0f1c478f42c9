/*
 * Holds shared helpers: a Unity-serializable dictionary backed by a serialized list of key-value
 * pair objects, an enum parse wrapper, and static extension methods for numbers, vectors, bounds,
 * collections, audio playback, Unix timestamps, time formatting and reflective field reads.
 * SerializeDictionary keeps the list as its stored form and builds a Dictionary cache from it on
 * first access. Set and Remove then update the list and the cache together. Helpers keeps no state
 * other than the epoch field, which GetTimestamp and NotificationDelegate both read.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

    /// Simple Serializable Dictionary
    [Serializable]
    public abstract class SerializeDictionary<TKey, TValue, TPair> where TPair : SerializeKeyAndValue<TKey, TValue>
    {
        /// <summary>
        /// Subclasses give a concrete TPair so Unity can serialize this list; the list, not the
        /// dict cache, is what persists.
        /// </summary>
        [SerializeField]
        private List<TPair> list;

        /// List to Dictionary cache.
        private Dictionary<TKey, TValue> dict;

        /// <summary>
        /// Returns the Dictionary, if it does not exist convert list to Dictionary.
        /// </summary>		
        public Dictionary<TKey, TValue> GetDict()
        {
            // The cache is built once per instance; a key repeated in the list makes
            // Dictionary.Add throw here, so the list must hold unique keys.
            if (dict == null) dict = ConvertListToDictionary(list);
            return dict;
        }

        /// <summary>
        /// Add key-value data to Dictionary and List.
        /// </summary>		
        protected void Set(TPair pair)
        {
            if (list == null) list = new List<TPair>();
            if (dict == null) dict = ConvertListToDictionary(list);
            // ContainsKey returns the stored pair object, so for an existing key that list entry's
            // Value is overwritten in place and the passed pair itself is not stored.
            var item = ContainsKey(pair.Key);
            if (item != null)
            {
                item.Value = pair.Value;
                dict[item.Key] = item.Value;
            }
            else
            {
                list.Add(pair);
                dict.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Get value by key from Dictionary
        /// </summary>		
        public TValue GetValue(TKey key)
        {
            TValue _value = default(TValue);
            // TryGetValue leaves _value at default when the key is absent, so callers cannot tell
            // a missing key from a stored default value.
            GetDict().TryGetValue(key, out _value);
            return _value; // if TValue:Class return default(TValue) = null
        }

        /// <summary>
        /// Remove key from Dictionary and List.
        /// </summary>		
        public void Remove(TKey key)
        {
            if (list == null) return;
            // GetDict is called only for its side effect of filling the dict field before
            // dict.Remove below.
            if (dict == null) GetDict();
            var item = ContainsKey(key);
            if (item != null)
            {
                list.Remove(item);
                dict.Remove(key);
            }
        }

        /// <summary>
        /// Find the entry list. Return null, if no entry found.
        /// </summary>
        private TPair ContainsKey(TKey key)
        {
            // Linear scan of the list; the first pair whose Key.Equals the argument is returned.
            foreach (var item in list)
                if (item.Key.Equals(key))
                    return item;
            return null;
        }

        /// <summary>
        /// Convert List to Dictionary.
        /// </summary>
        private Dictionary<TKey, TValue> ConvertListToDictionary(List<TPair> list)
        {
            Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
            foreach (TPair item in list) dict.Add(item.Key, item.Value);
            return dict;
        }

        /// <summary>
        /// Keys and Values expose the cache's live collections, which reflect later Set and Remove
        /// calls.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return GetDict().Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return GetDict().Values; }
        }
    }

    [Serializable]
    public abstract class SerializeKeyAndValue<TKey, TValue>
    {
        public TKey Key;
        public TValue Value;

        public SerializeKeyAndValue(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }
    }

    namespace Garmerel.Extension
    {
        public static class ParseHelper
        {
            /// <summary>
            /// T must be an enum type; Enum.Parse throws on a name it does not know, and ignoreCase
            /// relaxes only letter case.
            /// </summary>
            public static T EnumParse<T>(string enumString, bool ignoreCase = false)
            {
                return (T)Enum.Parse(typeof(T), enumString, ignoreCase);
            }
        }
    }

namespace Utilities
{
    public static class Helpers
    {
        /// <summary>
        /// UTC Unix epoch, the zero point for GetTimestamp and for the delay arithmetic in
        /// NotificationDelegate.
        /// </summary>
        public static System.DateTime UNIX_EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        /// <summary>
        /// Formats with the given format string, then optionally strips trailing zeros and a
        /// trailing point: 1.5f with "F3" gives "1.500" then "1.5", and 2f gives "2.000", "2." and
        /// then "2".
        /// </summary>
        public static string ToString(this float input, string format, bool truncateZeroesAtEnd)
        {
            string value = input.ToString(format);
            if (!truncateZeroesAtEnd) return value;
            char[] chars = value.ToCharArray();
            // Zeros are stripped only when the formatted text contains a '.', so an integer result
            // such as "100" keeps its zeros.
            while (value.IndexOf('.') >= 0 && chars[chars.Length - 1] == '0') {
                char[] trimChars = new char[chars.Length - 1];
                Array.Copy(chars, trimChars, chars.Length - 1);
                chars = trimChars;
            }
            if (chars[chars.Length - 1] == '.') {
                char[] trimChars = new char[chars.Length - 1];
                Array.Copy(chars, trimChars, chars.Length - 1);
                chars = trimChars;
            }
            return new string(chars);
        }

        public static float ToLimited(this float input, float from, float to)
        {
            // Clamps into [from, to]: for 5 with range 0..3, Min gives 3 and Max keeps 3. If from
            // exceeds to, from is returned.
            return Mathf.Max(from, Mathf.Min(to, input));
        }

        public static float Pow(this float input, float n) {
            return Mathf.Pow(input, n);
        }

        public static float Pow(this float input, int n) {
            return Mathf.Pow(input, n);
        }

        public static Vector3 Round(this Vector3 input) {
            return new Vector3(
                Mathf.Round(input.x),
                Mathf.Round(input.y),
                Mathf.Round(input.z)
            );
        }

        public static float ScaleDiff(this Bounds input, Bounds bounds) {
            // Returns the larger of the x and y size ratios of the other bounds to this one,
            // ignoring z: a 2×4 input against 4×4 bounds gives ratios 2 and 1, so 2. A zero-sized
            // axis on input gives infinity or NaN under float division.
            float diffX = bounds.size.x / input.size.x;
            float diffY = bounds.size.y / input.size.y;
            return Mathf.Max(diffX, diffY);
        }

        public static int[] AllIndexesOf<T>(this T[] input, T elem)
        {
            List<int> result = new List<int>();
            for (int i = 0; i < input.Length; ++i)
            {
                // Equals is called on each element, so the array must not contain null elements.
                if (input[i].Equals(elem))
                {
                    result.Add(i);
                }
            }
            return result.ToArray();
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            // In-place Fisher–Yates shuffle from the end. Integer Random.Range excludes its max,
            // so k covers 0..n and an element may stay put. A list of 3 does two swaps: n=2 with k
            // in 0..2, then n=1 with k in 0..1.
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = UnityEngine.Random.Range(0, n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        public static Dictionary<TKey, TValue> Shuffle<TKey, TValue>(this Dictionary<TKey, TValue> source)
        {
            // Builds a new dictionary from the entries ordered by one random float per entry; the
            // source dictionary is not modified.
            return source.OrderBy(x => UnityEngine.Random.Range(0f, 1f))
                .ToDictionary(item => item.Key, item => item.Value);
        }

        public static T GetRandomElement<T>(this IList<T> list) {
            // Returns default(T), null for reference types, on an empty list instead of throwing.
            if (list.Count > 0) {
                return list[UnityEngine.Random.Range(0, list.Count)];
            }
            return default(T);
        }

        public static T Pop<T>(this List<T> list) {
            // The list must be non-empty; an empty list gives index -1 and the indexer throws.
            int index = list.Count - 1;
            T item = list[index];
            list.RemoveAt(index);
            return item;
        }

        public static TValue FirstValue<TKey, TValue>(this Dictionary<TKey, TValue> dict)
        {
            // Returns the value of the first entry in the dictionary's enumeration order.
            Dictionary<TKey, TValue>.Enumerator iter = dict.GetEnumerator();
            iter.MoveNext();
            return iter.Current.Value;
        }

        public static void PlaySFX(this AudioSource source, AudioClip clip)
        {
            // A null clip is ignored; any other clip plays as a one-shot at full volume through
            // the three-argument overload.
            if (clip != null)
            {
                source.PlaySFX(clip, 1.0f);
            }
        }

        public static void PlaySFX(this AudioSource source)
        {
            // Plays the source's assigned clip as a one-shot without changing source.clip.
            PlaySFX(source, source.clip);
        }

        public static void PlaySFX(this AudioSource source, AudioClip clip, float volume)
        {
            if (clip != null)
            {
                // PlayOneShot layers the clip over whatever the source is already playing rather
                // than replacing it.
                source.PlayOneShot(clip, volume);
            }
        }

        public static void PlayMusic(this AudioSource source, AudioClip clip)
        {
            // Unlike PlaySFX, this replaces the source's clip and restarts playback with it.
            source.clip = clip;
            source.Play();
        }

        public static int GetTimestamp()
        {
            // Whole seconds since the epoch; the int cast drops the fractional part.
            return  (int) (System.DateTime.UtcNow - UNIX_EPOCH).TotalSeconds;
        }

        public static System.DateTime TimestampToDateTime(double timestamp)
        {
            System.DateTime epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Adds the seconds to the UTC epoch and converts the result to the device's local time
            // zone.
            epoch = epoch.AddSeconds(timestamp).ToLocalTime();
            return epoch;
        }
        /// <summary>
        /// Convert seconds to MM:SS
        /// </summary>
        /// <param name="seconds">Seconds.</param>
        public static string SecondsToTime(int seconds, bool showHours = false, bool showMinutes = true, bool showSeconds = true)
        {
            // Each field is zero-padded to two digits, because "{00:00}" is argument 0 with format
            // "00". With the defaults, 125 gives "02:05". Hours show only the hours component, so
            // 90000 seconds (25 h) shows "01".
            TimeSpan span = TimeSpan.FromSeconds(seconds);
            string timer = string.Empty;
            if (showHours) {
                timer += string.Format("{00:00}", span.Hours) + ":";
            }
            if (showMinutes) {
                timer += string.Format("{00:00}", span.Minutes) + ":";
            }
            if (showSeconds) {
                timer += string.Format("{00:00}", span.Seconds);
            }
            // Drops the separator left behind when seconds are hidden, so "02:" becomes "02".
            timer = timer.TrimEnd(':');
            return timer;
        }

        public static T GetReference<T>(object inObj, string fieldName) where T : class
        {
            // Returns null if the field is missing, holds null, or holds a value that is not a T.
            return GetField(inObj, fieldName) as T;
        }

        private static object GetField(object inObj, string fieldName)
        {
            object fieldValue = null;
            // Searches public instance fields first, then non-public instance fields of the
            // runtime type; static fields are never searched.
            FieldInfo field = inObj.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
            if (field == null) {
                field = inObj.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance);
            }
            if (field != null) {
                fieldValue = field.GetValue(inObj);
            }
            return fieldValue;
        }
    }
}
