/*
 * Wraps a string-keyed dictionary with typed reads, writes and a date reader for values stored as
 * objects that carry an "iso" field.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;

public class JsonObject
{
    private Dictionary<string, object> innerDictionary;

    public JsonObject()
    {
        innerDictionary = new Dictionary<string, object>();
    }

    public JsonObject(Dictionary<string, object> dictionary)
    {
        // The given dictionary is kept by reference, so changes made through Set are visible to
        // its other holders.
        innerDictionary = dictionary;
    }

    public string ObjectId
    {
        get
        {
            return Get<string>("objectId");
        }
    }

    /// <summary>
    /// A missing key yields default(T). A present value is cast directly, so a stored long read as
    /// int throws InvalidCastException.
    /// </summary>
    public T Get<T>(string key)
    {
        if (innerDictionary.ContainsKey(key))
            return (T)innerDictionary[key];
        return default(T);
    }

    public void Set(string key, object value)
    {
        innerDictionary[key] = value;
    }

    public DateTime GetJsonDateTime(string key)
    {
        if (innerDictionary.ContainsKey(key))
        {
            // This expects a JObject with an "iso" entry. Any other value type makes the `as` cast
            // return null and throws. The text is parsed with the current culture's rules.
            return Convert.ToDateTime((innerDictionary[key] as JObject)["iso"].ToString());
        }
        return DateTime.MinValue;
    }
}
