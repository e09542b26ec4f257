// Stand-in for the Android host API: org.json (JSONObject, JSONArray, JSONException) over System.Text.Json;
// lookups throw JSONException for a missing name or index or a value of another kind, as on Android.
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Runtime;

namespace Org.Json
{
    [Register("org/json/JSONException", DoNotGenerateAcw = true)]
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message)
            : base(message)
        {
        }
    }

    [Register("org/json/JSONObject", DoNotGenerateAcw = true)]
    public class JSONObject : Java.Lang.Object
    {
        readonly JsonObject _json;

        public JSONObject(string json)
        {
            _json = Parse(json) as JsonObject ?? throw new JSONException("Value " + json + " cannot be converted to JSONObject");
        }

        internal JSONObject(JsonObject json)
        {
            _json = json;
        }

        // A string, or a number or boolean as its text.
        public string GetString(string name) => Text(Value(name), name);

        public JSONObject GetJSONObject(string name) => Value(name) as JsonObject is JsonObject o ? new JSONObject(o) : throw Mismatch(name, "JSONObject");

        public JSONArray GetJSONArray(string name) => Value(name) as JsonArray is JsonArray a ? new JSONArray(a) : throw Mismatch(name, "JSONArray");

        JsonNode Value(string name)
        {
            // A JSON null counts as missing and throws here, while Android keeps it as
            // JSONObject.NULL, so getString gives "null" there.
            if (!_json.TryGetPropertyValue(name, out var value) || value == null)
            {
                throw new JSONException("No value for " + name);
            }
            return value;
        }

        static JSONException Mismatch(string name, string type) => new JSONException("Value at " + name + " cannot be converted to " + type);

        internal static string Text(JsonNode value, object at)
        {
            if (value is JsonValue plain && plain.GetValueKind() != JsonValueKind.Object && plain.GetValueKind() != JsonValueKind.Array)
            {
                return plain.GetValueKind() == JsonValueKind.String ? plain.GetValue<string>() : plain.ToJsonString();
            }
            throw new JSONException("Value at " + at + " cannot be converted to String");
        }

        internal static JsonNode Parse(string json)
        {
            try
            {
                return JsonNode.Parse(json ?? throw new Java.Lang.NullPointerException("json"));
            }
            catch (JsonException e)
            {
                throw new JSONException(e.Message);
            }
        }

        public override string ToString() => _json.ToJsonString();
    }

    [Register("org/json/JSONArray", DoNotGenerateAcw = true)]
    public class JSONArray : Java.Lang.Object
    {
        readonly JsonArray _json;

        public JSONArray(string json)
        {
            _json = JSONObject.Parse(json) as JsonArray ?? throw new JSONException("Value " + json + " cannot be converted to JSONArray");
        }

        internal JSONArray(JsonArray json)
        {
            _json = json;
        }

        public int Length() => _json.Count;

        // An object or array as JSONObject or JSONArray, anything else as its text.
        public Java.Lang.Object Get(int index)
        {
            var value = At(index);
            // Numbers and booleans come back as strings here, while Android returns the parsed
            // Integer, Long, Double or Boolean.
            return value switch
            {
                JsonObject o => new JSONObject(o),
                JsonArray a => new JSONArray(a),
                _ => new Java.Lang.String(JSONObject.Text(value, index)),
            };
        }

        public string GetString(int index) => JSONObject.Text(At(index), index);

        JsonNode At(int index)
        {
            // A JSON null element throws here as out of range; on Android it is JSONObject.NULL.
            if (index < 0 || index >= _json.Count || _json[index] == null)
            {
                throw new JSONException("Index " + index + " out of range [0.." + _json.Count + ")");
            }
            return _json[index];
        }

        public override string ToString() => _json.ToJsonString();
    }
}
