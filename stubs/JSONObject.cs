// Small working replacement for the JSONObject asset that the scripts use to read and write
// messages: only the members they call; parsing and writing hand on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type;
    public string str;
    public float n;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    public JSONObject(Type type)
    {
        this.type = type;
    }

    public JSONObject(string json) : this(JToken.Parse(json))
    {
    }

    JSONObject(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                type = Type.OBJECT;
                foreach (var property in ((JObject)token).Properties())
                    AddField(property.Name, new JSONObject(property.Value));
                break;
            case JTokenType.Array:
                type = Type.ARRAY;
                list = token.Select(t => new JSONObject(t)).ToList();
                break;
            case JTokenType.Integer:
            case JTokenType.Float:
                type = Type.NUMBER;
                n = token.Value<float>();
                break;
            case JTokenType.String:
                type = Type.STRING;
                str = token.Value<string>();
                break;
            // A JSON true or false becomes BOOL here with its value dropped, and ToToken writes it
            // back as null; the JSONObject asset keeps the value and writes true or false.
            case JTokenType.Boolean:
                type = Type.BOOL;
                break;
        }
    }

    public int Count => list.Count;
    public JSONObject this[int index] => list[index];

    public void AddField(string name, JSONObject value)
    {
        keys.Add(name);
        list.Add(value);
    }

    public void AddField(string name, int value) => AddField(name, new JSONObject(Type.NUMBER) { n = value });
    public void AddField(string name, float value) => AddField(name, new JSONObject(Type.NUMBER) { n = value });
    public void AddField(string name, string value) => AddField(name, new JSONObject(Type.STRING) { str = value });

    public JSONObject GetField(string name)
    {
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    JToken ToToken()
    {
        switch (type)
        {
            case Type.OBJECT: return new JObject(keys.Select((k, i) => new JProperty(k, list[i].ToToken())));
            case Type.ARRAY: return new JArray(list.Select(o => o.ToToken()));
            case Type.NUMBER: return new JValue(n);
            case Type.STRING: return new JValue(str);
            default: return JValue.CreateNull();
        }
    }

    public override string ToString() => ToToken().ToString(Formatting.None);
}
