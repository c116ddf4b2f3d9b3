// Stand-in for JSONObject (Defective Studios JSON library): a JSON value tree that can be built, read and printed.
// Parsing is done by Newtonsoft.Json. As in the library, a string value keeps its JSON-escaped form in `str`
// (a parsed "a\"b" gives str a\"b) and is printed back between quotes as it is, without escaping again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// JSONObject is a tree of nodes whose objects keep names in `keys` and values at the same index in
/// `list`. Text input goes through Newtonsoft to a token, FromToken turns that into a new tree, and
/// CopyFrom moves it into this node; Print walks the tree back to compact text through Stringify.
/// </summary>
public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL,
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;

    /// <summary>The value of a whole number (written without a fraction or exponent); 0 for other numbers.</summary>
    public long i;
    public bool useInt;
    public bool b;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
            list = new List<JSONObject>();
        }
        else if (t == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
    }

    public JSONObject(bool value)
    {
        type = Type.BOOL;
        b = value;
    }

    public JSONObject(float value)
    {
        type = Type.NUMBER;
        n = double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    public JSONObject(double value)
    {
        type = Type.NUMBER;
        n = value;
    }

    public JSONObject(long value)
    {
        type = Type.NUMBER;
        i = value;
        n = value;
        useInt = true;
    }

    public JSONObject(int value) : this((long)value)
    {
    }

    /// <summary>An object whose fields are the given strings.</summary>
    public JSONObject(Dictionary<string, string> dic)
    {
        type = Type.OBJECT;
        keys = new List<string>();
        list = new List<JSONObject>();
        foreach (KeyValuePair<string, string> kvp in dic)
        {
            keys.Add(kvp.Key);
            list.Add(CreateStringObject(kvp.Value));
        }
    }

    /// <summary>Parses JSON text. Text that is empty or not JSON gives a NULL value.</summary>
    public JSONObject(string json, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        // This stub ignores maxDepth, storeExcessLevels and strict, unlike the library, where
        // strict mode turns text that does not start with [ or { into a NULL value with a warning.
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        JToken token;
        try
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                token = JToken.ReadFrom(reader);
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: improper JSON formatting: " + e.Message);
            return;
        }

        CopyFrom(FromToken(token));
    }

    public static JSONObject nullJO
    {
        get { return new JSONObject(Type.NULL); }
    }

    public static JSONObject CreateStringObject(string val)
    {
        return new JSONObject { type = Type.STRING, str = val };
    }

    public bool IsNumber
    {
        get { return type == Type.NUMBER; }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public bool IsString
    {
        get { return type == Type.STRING; }
    }

    public bool IsBool
    {
        get { return type == Type.BOOL; }
    }

    /// <summary>Number of elements or fields; -1 for a value that holds none (string, number, null...).</summary>
    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
        set
        {
            if (list != null && index >= 0 && index < list.Count)
            {
                list[index] = value;
            }
        }
    }

    public JSONObject this[string index]
    {
        get { return GetField(index); }
        set { SetField(index, value); }
    }

    public void Add(bool val)
    {
        Add(new JSONObject(val));
    }

    public void Add(float val)
    {
        Add(new JSONObject(val));
    }

    public void Add(double val)
    {
        Add(new JSONObject(val));
    }

    public void Add(long val)
    {
        Add(new JSONObject(val));
    }

    public void Add(int val)
    {
        Add(new JSONObject(val));
    }

    public void Add(string str)
    {
        Add(CreateStringObject(str));
    }

    /// <summary>Appends to an array (a NULL value becomes an array). A null object is ignored.</summary>
    public void Add(JSONObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            if (list == null)
            {
                list = new List<JSONObject>();
            }
        }

        list.Add(obj);
    }

    public void AddField(string name, bool val)
    {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, float val)
    {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, double val)
    {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, long val)
    {
        AddField(name, new JSONObject(val));
    }

    public void AddField(string name, string val)
    {
        AddField(name, CreateStringObject(val));
    }

    /// <summary>
    /// Appends a field (a NULL value becomes an object; an array's elements get keys "0", "1"...).
    /// A null object is ignored. A field already present is not replaced (use SetField).
    /// </summary>
    public void AddField(string name, JSONObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (type != Type.OBJECT)
        {
            if (keys == null)
            {
                keys = new List<string>();
            }

            if (type == Type.ARRAY)
            {
                for (int index = 0; index < list.Count; index++)
                {
                    keys.Add(index.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (list == null)
            {
                list = new List<JSONObject>();
            }

            type = Type.OBJECT;
        }

        keys.Add(name);
        list.Add(obj);
    }

    public void SetField(string name, bool val)
    {
        SetField(name, new JSONObject(val));
    }

    public void SetField(string name, float val)
    {
        SetField(name, new JSONObject(val));
    }

    public void SetField(string name, double val)
    {
        SetField(name, new JSONObject(val));
    }

    public void SetField(string name, int val)
    {
        SetField(name, new JSONObject(val));
    }

    public void SetField(string name, long val)
    {
        SetField(name, new JSONObject(val));
    }

    public void SetField(string name, string val)
    {
        SetField(name, CreateStringObject(val));
    }

    /// <summary>Replaces the field (moving it to the end) or adds it.</summary>
    public void SetField(string name, JSONObject obj)
    {
        if (HasField(name))
        {
            RemoveField(name);
        }

        AddField(name, obj);
    }

    public void RemoveField(string name)
    {
        if (keys == null)
        {
            return;
        }

        int index = keys.IndexOf(name);
        if (index >= 0)
        {
            keys.RemoveAt(index);
            list.RemoveAt(index);
        }
    }

    /// <summary>The field's value, or null when this is not an object or has no such field.</summary>
    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT || keys == null)
        {
            return null;
        }

        int index = keys.IndexOf(name);
        return index >= 0 ? list[index] : null;
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys != null && keys.Contains(name);
    }

    public bool HasFields(string[] names)
    {
        foreach (string name in names)
        {
            if (!HasField(name))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>String, number and bool fields as text; other fields are left out. Null when this is not an object.</summary>
    public Dictionary<string, string> ToDictionary()
    {
        if (type != Type.OBJECT)
        {
            return null;
        }

        var result = new Dictionary<string, string>();
        for (int index = 0; index < list.Count; index++)
        {
            JSONObject val = list[index];
            switch (val.type)
            {
                case Type.STRING:
                    result[keys[index]] = val.str;
                    break;
                case Type.NUMBER:
                    result[keys[index]] = val.NumberText();
                    break;
                case Type.BOOL:
                    result[keys[index]] = val.b.ToString();
                    break;
            }
        }

        return result;
    }

    /// <summary>Every field with its value. Null when this is not an object.</summary>
    // An empty object (saved with no fields, so printed as null) gives an empty dictionary.
    public Dictionary<string, JSONObject> ToDictionaryJson()
    {
        if (type == Type.NULL)
        {
            return new Dictionary<string, JSONObject>();
        }

        if (type != Type.OBJECT)
        {
            return null;
        }

        var result = new Dictionary<string, JSONObject>();
        for (int index = 0; index < list.Count; index++)
        {
            result[keys[index]] = list[index];
        }

        return result;
    }

    /// <summary>The compact JSON text (the game never asks for the pretty form).</summary>
    public string Print(bool pretty = false)
    {
        // The pretty flag is ignored in this stub, unlike the library, where true gives indented
        // text across several lines.
        var builder = new StringBuilder();
        Stringify(builder);
        return builder.ToString();
    }

    /// <summary>The text a request hash is computed over: the compact print.</summary>
    public string PrintHash()
    {
        return Print(false);
    }

    public override string ToString()
    {
        return Print();
    }

    private string NumberText()
    {
        if (useInt)
        {
            return i.ToString(CultureInfo.InvariantCulture);
        }

        if (double.IsNaN(n))
        {
            return "NaN";
        }

        if (double.IsPositiveInfinity(n))
        {
            return "Infinity";
        }

        if (double.IsNegativeInfinity(n))
        {
            return "-Infinity";
        }

        return n.ToString("R", CultureInfo.InvariantCulture);
    }

    private void Stringify(StringBuilder builder)
    {
        switch (type)
        {
            case Type.STRING:
                builder.Append('"').Append(str).Append('"');
                break;
            case Type.NUMBER:
                builder.Append(NumberText());
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.NULL:
                builder.Append("null");
                break;
            case Type.OBJECT:
                builder.Append('{');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }

                    builder.Append('"').Append(keys[index]).Append("\":");
                    list[index].Stringify(builder);
                }

                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int index = 0; index < list.Count; index++)
                {
                    if (index > 0)
                    {
                        builder.Append(',');
                    }

                    list[index].Stringify(builder);
                }

                builder.Append(']');
                break;
        }
    }

    private void CopyFrom(JSONObject other)
    {
        type = other.type;
        list = other.list;
        keys = other.keys;
        str = other.str;
        n = other.n;
        i = other.i;
        useInt = other.useInt;
        b = other.b;
    }

    private static JSONObject FromToken(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var obj = new JSONObject(Type.OBJECT);
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    obj.keys.Add(Escape(property.Name));
                    obj.list.Add(FromToken(property.Value));
                }

                return obj;
            case JTokenType.Array:
                var arr = new JSONObject(Type.ARRAY);
                foreach (JToken item in (JArray)token)
                {
                    arr.list.Add(FromToken(item));
                }

                return arr;
            case JTokenType.Integer:
                object integer = ((JValue)token).Value;
                if (integer is long l)
                {
                    return new JSONObject(l);
                }

                return new JSONObject(double.Parse(token.ToString(Formatting.None), CultureInfo.InvariantCulture));
            case JTokenType.Float:
                return new JSONObject(token.Value<double>());
            case JTokenType.Boolean:
                return new JSONObject(token.Value<bool>());
            case JTokenType.String:
                return CreateStringObject(Escape(token.Value<string>()));
            default:
                return new JSONObject(Type.NULL);
        }
    }

    /// <summary>A string in its JSON-escaped form, without the quotes.</summary>
    private static string Escape(string value)
    {
        string quoted = JsonConvert.ToString(value);
        return quoted.Substring(1, quoted.Length - 2);
    }
}
