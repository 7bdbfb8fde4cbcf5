/*
 * Extension helpers for strings, equality checks, collections and JSON or HTTP bodies; each JSON
 * call resolves an IJSONSerializer from DI, which starts the container if needed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace PelneVan.Core;

public static class Ext
{
    /// <summary>
    /// Null or empty input gives an empty string; max must not be negative, or Substring throws.
    /// </summary>
    public static string Truncate(this string name, int max)
    {
        if (string.IsNullOrEmpty(name))
        {
            return string.Empty;
        }
        if (name.Length <= max)
        {
            return name;
        }
        return name.Substring(0, max);
    }

    public static string ToJsonString(this object obj)
    {
        return DI.Resolve<IJSONSerializer>().ToString(obj);
    }

    public static T FromJson<T>(string jsonString)
    {
        return DI.Resolve<IJSONSerializer>().ToObject<T>(jsonString);
    }

    /// <summary>
    /// Compares with object.Equals, so boxed values such as equal ints match.
    /// </summary>
    public static bool IsAny(this object subject, params object[] others)
    {
        foreach (var o in others)
            if (Equals(subject, o))
                return true;
        return false;
    }

    /// <summary>
    /// With no others this returns true; otherwise every item must equal the subject, e.g.
    /// 3.IsAll(3, 3) is true.
    /// </summary>
    public static bool IsAll(this object subject, params object[] others)
    {
        foreach (var o in others)
            if (!Equals(subject, o))
                return false;
        return true;
    }

    public static bool IsNotThese(this object subject, params object[] others)
    {
        foreach (var o in others)
            if (Equals(subject, o))
                return false;
        return true;
    }

    /// <summary>
    /// Except also removes duplicates, so each remaining element appears once.
    /// </summary>
    public static IEnumerable<T> InThis_And_NotInOther<T>(this IEnumerable<T> dis, IEnumerable<T> other)
    {
        return dis.Except(other);
    }

    /// <summary>
    /// A new key gets a one-item list; an existing key has the value appended.
    /// </summary>
    public static void AddToListedKey<K, V>(this Dictionary<K, List<V>> dic, K key, V val)
    {
        if (dic.ContainsKey(key))
        {
            dic[key].Add(val);
            return;
        }
        dic.Add(key, new List<V>() { val });
    }

    /// <summary>
    /// The body is the DI serializer's JSON as UTF-8, with content type application/json.
    /// </summary>
    public static StringContent ToHttpStringContent(this object obj)
    {
        return new StringContent(ToJsonString(obj), Encoding.UTF8, "application/json")
        {
            Headers = { ContentType = new MediaTypeHeaderValue("application/json") }
        };
    }
}
