// Stand-in for the JSONObject plug-in (global-namespace JSON tree: list/keys/str/n/i/b, AddField, Add, ToString).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    Type type = Type.NULL;
    bool useInt;

    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public long i;
    public bool b;

    public float f { get { return n; } }
    public bool IsNull { get { return type == Type.NULL; } }
    public bool IsArray { get { return type == Type.ARRAY; } }

    public JSONObject()
    {
    }

    /// <summary>
    /// In this stub maxDepth, storeExcessLevels and strict are ignored, and the whole text is
    /// always parsed to its full depth. The plug-in uses maxDepth to stop parsing at that nesting
    /// depth, and storeExcessLevels to keep the deeper levels as unparsed text.
    /// </summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        if (string.IsNullOrWhiteSpace(str))
            return;
        try
        {
            int p = 0;
            Parse(str, ref p);
            SkipWhite(str, ref p);
            if (p != str.Length)
                throw new FormatException("Text after the JSON value at " + p);
        }
        catch (Exception)
        {
            type = Type.NULL;
            list = null;
            keys = null;
            this.str = null;
        }
    }

    public JSONObject(Dictionary<string, string> dic)
    {
        type = Type.OBJECT;
        keys = new List<string>();
        list = new List<JSONObject>();
        foreach (KeyValuePair<string, string> kvp in dic)
        {
            keys.Add(kvp.Key);
            list.Add(CreateString(kvp.Value));
        }
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public JSONObject this[string name]
    {
        get { return GetField(name); }
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && keys.Contains(name);
    }

    public JSONObject GetField(string name)
    {
        if (type != Type.OBJECT)
            return null;
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public void AddField(string name, JSONObject obj)
    {
        if (obj == null)
            return;
        if (type != Type.OBJECT)
        {
            // An array keeps its items under the keys "0", "1", ... (as the plug-in does).
            keys = new List<string>();
            if (type == Type.ARRAY)
            {
                for (int k = 0; k < list.Count; k++)
                    keys.Add(k.ToString(CultureInfo.InvariantCulture));
            }
            else if (list == null)
                list = new List<JSONObject>();
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, string val)
    {
        AddField(name, CreateString(val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, CreateInt(val));
    }

    public void AddField(string name, bool val)
    {
        AddField(name, CreateBool(val));
    }

    public void RemoveField(string name)
    {
        if (keys == null)
            return;
        int index = keys.IndexOf(name);
        if (index >= 0)
        {
            keys.RemoveAt(index);
            list.RemoveAt(index);
        }
    }

    public void Add(JSONObject obj)
    {
        if (obj == null)
            return;
        if (type != Type.ARRAY)
        {
            type = Type.ARRAY;
            keys = null;
            if (list == null)
                list = new List<JSONObject>();
        }
        list.Add(obj);
    }

    public void Add(string val)
    {
        Add(CreateString(val));
    }

    public void Add(int val)
    {
        Add(CreateInt(val));
    }

    public void Add(bool val)
    {
        Add(CreateBool(val));
    }

    public Dictionary<string, string> ToDictionary()
    {
        if (type != Type.OBJECT)
            return null;
        Dictionary<string, string> result = new Dictionary<string, string>();
        for (int k = 0; k < list.Count; k++)
        {
            JSONObject val = list[k];
            switch (val.type)
            {
                case Type.STRING: result[keys[k]] = val.str; break;
                case Type.NUMBER: result[keys[k]] = val.NumberText(); break;
                case Type.BOOL: result[keys[k]] = val.b.ToString(); break;
            }
        }
        return result;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        Print(builder);
        return builder.ToString();
    }

    #region building

    static JSONObject CreateString(string val)
    {
        return new JSONObject { type = Type.STRING, str = val };
    }

    static JSONObject CreateInt(long val)
    {
        return new JSONObject { type = Type.NUMBER, useInt = true, i = val, n = val };
    }

    static JSONObject CreateBool(bool val)
    {
        return new JSONObject { type = Type.BOOL, b = val };
    }

    #endregion

    #region parsing

    static void SkipWhite(string s, ref int p)
    {
        while (p < s.Length && (char.IsWhiteSpace(s[p]) || s[p] == '\uFEFF'))
            p++;
    }

    static void Expect(string s, ref int p, char c)
    {
        SkipWhite(s, ref p);
        if (p >= s.Length || s[p] != c)
            throw new FormatException("Expected '" + c + "' at " + p);
        p++;
    }

    void Parse(string s, ref int p)
    {
        SkipWhite(s, ref p);
        if (p >= s.Length)
            throw new FormatException("Unexpected end of JSON");
        char c = s[p];
        if (c == '{')
        {
            type = Type.OBJECT;
            keys = new List<string>();
            list = new List<JSONObject>();
            p++;
            SkipWhite(s, ref p);
            if (p < s.Length && s[p] == '}')
            {
                p++;
                return;
            }
            while (true)
            {
                SkipWhite(s, ref p);
                keys.Add(ParseString(s, ref p));
                Expect(s, ref p, ':');
                JSONObject child = new JSONObject();
                child.Parse(s, ref p);
                list.Add(child);
                SkipWhite(s, ref p);
                if (p < s.Length && s[p] == ',')
                {
                    p++;
                    continue;
                }
                Expect(s, ref p, '}');
                return;
            }
        }
        if (c == '[')
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
            p++;
            SkipWhite(s, ref p);
            if (p < s.Length && s[p] == ']')
            {
                p++;
                return;
            }
            while (true)
            {
                JSONObject child = new JSONObject();
                child.Parse(s, ref p);
                list.Add(child);
                SkipWhite(s, ref p);
                if (p < s.Length && s[p] == ',')
                {
                    p++;
                    continue;
                }
                Expect(s, ref p, ']');
                return;
            }
        }
        if (c == '"')
        {
            type = Type.STRING;
            str = ParseString(s, ref p);
            return;
        }
        if (Word(s, ref p, "true"))
        {
            type = Type.BOOL;
            b = true;
            return;
        }
        if (Word(s, ref p, "false"))
        {
            type = Type.BOOL;
            return;
        }
        if (Word(s, ref p, "null"))
            return;
        ParseNumber(s, ref p);
    }

    static bool Word(string s, ref int p, string word)
    {
        if (string.CompareOrdinal(s, p, word, 0, word.Length) != 0)
            return false;
        p += word.Length;
        return true;
    }

    void ParseNumber(string s, ref int p)
    {
        int start = p;
        while (p < s.Length && "+-0123456789.eE".IndexOf(s[p]) >= 0)
            p++;
        string text = s.Substring(start, p - start);
        if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
        {
            n = i;
            useInt = true;
        }
        else
        {
            n = float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            i = (long)n;
        }
        type = Type.NUMBER;
    }

    static string ParseString(string s, ref int p)
    {
        if (p >= s.Length || s[p] != '"')
            throw new FormatException("Expected a string at " + p);
        p++;
        StringBuilder builder = new StringBuilder();
        while (true)
        {
            char c = s[p++];
            if (c == '"')
                return builder.ToString();
            if (c != '\\')
            {
                builder.Append(c);
                continue;
            }
            char e = s[p++];
            switch (e)
            {
                case 'b': builder.Append('\b'); break;
                case 'f': builder.Append('\f'); break;
                case 'n': builder.Append('\n'); break;
                case 'r': builder.Append('\r'); break;
                case 't': builder.Append('\t'); break;
                case 'u':
                    builder.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                    p += 4;
                    break;
                default: builder.Append(e); break;
            }
        }
    }

    #endregion

    #region printing

    string NumberText()
    {
        return useInt ? i.ToString(CultureInfo.InvariantCulture) : n.ToString(CultureInfo.InvariantCulture);
    }

    void Print(StringBuilder builder)
    {
        switch (type)
        {
            case Type.STRING:
                PrintString(builder, str);
                break;
            case Type.NUMBER:
                builder.Append(NumberText());
                break;
            case Type.BOOL:
                builder.Append(b ? "true" : "false");
                break;
            case Type.OBJECT:
                builder.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                        builder.Append(',');
                    PrintString(builder, keys[k]);
                    builder.Append(':');
                    list[k].Print(builder);
                }
                builder.Append('}');
                break;
            case Type.ARRAY:
                builder.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0)
                        builder.Append(',');
                    list[k].Print(builder);
                }
                builder.Append(']');
                break;
            default:
                builder.Append("null");
                break;
        }
    }

    static void PrintString(StringBuilder builder, string s)
    {
        builder.Append('"');
        if (s != null)
        {
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            builder.Append(c);
                        break;
                }
            }
        }
        builder.Append('"');
    }

    #endregion
}
