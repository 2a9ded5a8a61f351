/*
 * Stores a JSON object as a string-keyed dictionary and offers typed reads over it. Subclasses
 * fill it through one of the Init overloads: parsed with MiniJSON from ASCII bytes (optionally
 * decompressed first) or from a string, or adopted directly from a dictionary. Each path that
 * reaches the dictionary then raises OnInitialized. Writes through the indexer mark the object
 * dirty, and ToString and ToBytes turn the current dictionary back into JSON text or ASCII bytes.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DictionaryBaseObject
{
    /// <summary>
    /// Starts empty so reads before Init see no keys; Init(Dictionary) can replace it with null,
    /// which HasKey treats as having no keys.
    /// </summary>
    protected Dictionary<string, object> _mainData = new Dictionary<string, object>();

    /// <summary>
    /// Have any chages. Only changes by indexer. If you modify item in value(list, dictionary) then 
    /// must set this properties to true manualy
    /// </summary>
    internal bool IsDirty { get; set; }

    /// <param name="iscompressed">True if data is send from other session</param>
    internal void Init(byte[] data, bool iscompressed = false)
    {
        // A null array returns before OnInitialized, unlike the other overloads, so subclasses are
        // not notified.
        if (data == null) return;
        string json = null;
        if (iscompressed)
        {
            json = System.Text.Encoding.ASCII.GetString(CompressionHelper.DecompressBytes(data));
        }
        else
        {
            json = System.Text.Encoding.ASCII.GetString(data);
        }
        Init(json);
    }

    internal void Init(string json)
    {
        // Empty or null text keeps the current dictionary but still raises OnInitialized.
        if (!string.IsNullOrEmpty(json))
        {
			// A JSON array at the top level fails this cast with an InvalidCastException.
			_mainData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
        }
        OnInitialized();
    }

    internal void Init(Dictionary<string, object> data)
    {
        _mainData = data;
        OnInitialized();
    }

    protected virtual void OnInitialized()
    {
    }



    internal object this[string key]
    {
        get
        {
            // Missing keys read as null instead of throwing, which is what lets each typed getter
            // fall back.
            if (!HasKey(key)) return null;
            return _mainData[key];
        }
        set
        {
            _mainData[key] = value;
            IsDirty = true;
        }
    }

    internal bool HasKey(string key)
    {
        return _mainData != null && _mainData.ContainsKey(key);
    }

    internal string GetString(string key, string fallback = null)
    {
        object obj = this[key];
        if (obj != null)
        {
            return this[key].ToString();
        }
        return fallback;
    }

    /// <summary>
    /// Each numeric and bool getter parses the value's text form, so a stored 3 or "3" both give 3,
    /// while a value such as 3.5 makes int.Parse throw FormatException; the fallback is used only
    /// for a missing key or a null value.
    /// </summary>
    internal int GetInt(string key, int fallback)
    {
        object obj = this[key];
        if (obj != null)
        {
            return int.Parse(this[key].ToString());
        }
        return fallback;
    }

    internal double GetDouble(string key, double fallback)
    {
        object obj = this[key];
        if (obj != null)
        {
            return double.Parse(this[key].ToString());
        }
        return fallback;
    }

    internal float GetFloat(string key, float fallback)
    {
        object obj = this[key];
        if (obj != null)
        {
            return float.Parse(this[key].ToString());
        }
        return fallback;
    }

    internal bool GetBool(string key, bool fallback)
    {
        object obj = this[key];
        if (obj != null)
        {
            return bool.Parse(this[key].ToString());
        }
        return fallback;
    }

    internal byte GetByte(string key, byte fallback = 0)
    {
        object obj = this[key];
        if (obj != null)
        {
            return byte.Parse(this[key].ToString());
        }
        return fallback;
    }

    internal sbyte GetSByte(string key, sbyte fallback = 0)
    {
        object obj = this[key];
        if (obj != null)
        {
            return sbyte.Parse(this[key].ToString());
        }
        return fallback;
    }

    internal short GetShort(string key, short fallback = 0)
    {
        object obj = this[key];
        if (obj != null)
        {
            return short.Parse(this[key].ToString());
        }
        return fallback;
    }

    /// <summary>
    /// Expects a list of at least two numbers read as x then y, e.g. [1.5, 2] gives (1.5, 2); extra
    /// entries are ignored and a shorter list throws.
    /// </summary>
    internal Vector2 GetVec2(string key, Vector2 fallback)
    {
        List<object> list = GetList(key);
        if (list != null)
        {
            return new Vector2(float.Parse(list[0].ToString()), float.Parse(list[1].ToString()));
        }
        return fallback;
    }

    internal List<object> GetList(string key)
    {
        if (HasKey(key))
        {
            // Throws InvalidCastException if the stored value is not a List<object>.
            return (List<object>)this[key];
        }
        return null;
    }

    internal T[] GetArray<T>(string key)
    {
        if (HasKey(key))
        {
            object value = this[key];
            if (value != null)
            {
                return (T[])value;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null, not an empty list, when the key is missing.
    /// </summary>
    internal List<string> GetStringList(string key)
    {
        List<object> list = GetList(key);
        List<string> strs = null;
        if (list != null)
        {
            strs = new List<string>();
            foreach (var item in list)
            {
                strs.Add(item.ToString());
            }
        }
        return strs;
    }

    /// <summary>
    /// Returns the live dictionary, so edits made through it are not reflected in IsDirty.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        return _mainData;
    }
    public override string ToString()
    {
        return MiniJSON.Json.Serialize(_mainData);
    }

    public byte[] ToBytes()
    {
        return System.Text.Encoding.ASCII.GetBytes(ToString());
    }
}
