// Stand-in for the JSONObject library (global JSONObject, JSONTemplates); parsing handed on to System.Text.Json, not the maker's code.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public float n;
    public bool b;

    public static JSONObject obj { get { return new JSONObject { type = Type.OBJECT }; } }
    public static JSONObject arr { get { return new JSONObject { type = Type.ARRAY }; } }

    public JSONObject() { }

    // Parses a JSON text; a text that is not JSON gives a NULL object.
    public JSONObject(string text)
    {
        if (string.IsNullOrEmpty(text)) return;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(text))
                From(doc.RootElement);
        }
        catch (JsonException) { type = Type.NULL; list.Clear(); keys.Clear(); }
    }

    public static JSONObject StringObject(string val) { return new JSONObject { type = Type.STRING, str = val }; }

    public bool IsNull { get { return type == Type.NULL; } }
    public bool IsObject { get { return type == Type.OBJECT; } }

    public JSONObject this[string key] { get { return GetField(key); } }

    public JSONObject GetField(string key)
    {
        int i = keys.IndexOf(key);
        return i >= 0 ? list[i] : null;
    }

    public void AddField(string key, string val) { AddField(key, StringObject(val)); }
    public void AddField(string key, bool val) { AddField(key, new JSONObject { type = Type.BOOL, b = val }); }
    public void AddField(string key, float val) { AddField(key, new JSONObject { type = Type.NUMBER, n = val }); }

    /// <summary>
    /// Turning a non-object into an object clears it here, so an array's items are lost, and a null
    /// value is stored as a NULL field. The library keeps an array's items, using their index
    /// strings as keys, and skips a null value.
    /// </summary>
    public void AddField(string key, JSONObject val)
    {
        if (type != Type.OBJECT) { type = Type.OBJECT; keys.Clear(); list.Clear(); }
        keys.Add(key);
        list.Add(val ?? new JSONObject());
    }

    public void SetField(string key, JSONObject val)
    {
        int i = keys.IndexOf(key);
        if (i >= 0) list[i] = val ?? new JSONObject();
        else AddField(key, val);
    }

    void From(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    JSONObject child = new JSONObject();
                    child.From(p.Value);
                    keys.Add(p.Name);
                    list.Add(child);
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    JSONObject child = new JSONObject();
                    child.From(item);
                    list.Add(child);
                }
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; n = e.GetSingle(); break;
            case JsonValueKind.True: type = Type.BOOL; b = true; break;
            case JsonValueKind.False: type = Type.BOOL; b = false; break;
            default: type = Type.NULL; break;
        }
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.OBJECT:
                sb.Append('{');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(JsonSerializer.Serialize(keys[i])).Append(':');
                    list[i].Print(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    list[i].Print(sb);
                }
                sb.Append(']');
                break;
            case Type.STRING: sb.Append(JsonSerializer.Serialize(str ?? string.Empty)); break;
            case Type.NUMBER: sb.Append(n.ToString("R", CultureInfo.InvariantCulture)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            default: sb.Append("null"); break;
        }
    }
}

public static class JSONTemplates
{
    public static JSONObject FromVector3(Vector3 v)
    {
        JSONObject json = JSONObject.obj;
        json.AddField("x", v.x);
        json.AddField("y", v.y);
        json.AddField("z", v.z);
        return json;
    }

    public static Vector3 ToVector3(JSONObject json)
    {
        Vector3 v = Vector3.zero;
        if (json == null) return v;
        JSONObject f;
        if ((f = json.GetField("x")) != null) v.x = f.n;
        if ((f = json.GetField("y")) != null) v.y = f.n;
        if ((f = json.GetField("z")) != null) v.z = f.n;
        return v;
    }
}
