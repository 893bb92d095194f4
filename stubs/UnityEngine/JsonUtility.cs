// Stand-in for the Unity engine's JsonUtility: the serialized fields of [Serializable] types, arrays, lists and nested classes.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
	public static class JsonUtility {
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj, obj.GetType(), 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			// Any type is created here, UnityEngine.Object types too; Unity's FromJson refuses
			// those, which must be read with FromJsonOverwrite.
			object obj = Engine.Create(type);
			Read(Parse(json), type, obj, 0);
			return obj;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite) {
			if (!string.IsNullOrEmpty(json)) Read(Parse(json), objectToOverwrite.GetType(), objectToOverwrite, 0);
		}

		static JsonObject Parse(string json) {
			JsonNode node;
			try {
				node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
			} catch (JsonException e) {
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			return node as JsonObject ?? throw new ArgumentException("JSON must represent an object type.");
		}

		// Object references are not written: they only mean something inside a scene.
		static bool Written(FieldInfo f) {
			// Object references are left out for every target here; Unity's ToJson writes them as
			// instance IDs when serializing a MonoBehaviour or ScriptableObject.
			Type t = Engine.ElementType(f.FieldType) ?? f.FieldType;
			return !typeof(Object).IsAssignableFrom(t);
		}

		static void Write(Utf8JsonWriter w, object v, Type type, int depth) {
			if (type == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (type == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (type == typeof(float) || type == typeof(double)) {
				double d = Convert.ToDouble(v);
				if (double.IsFinite(d)) { if (type == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d); }
				else w.WriteNumberValue(0);
			} else if (type == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (type.IsPrimitive || type.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (Engine.ElementType(type) is Type e) {
				w.WriteStartArray();
				if (v != null) foreach (object x in (IEnumerable)v) Write(w, x, e, depth + 1);
				w.WriteEndArray();
			} else {
				w.WriteStartObject();
				// Unity has no null for serializable classes: a null is written as a new instance, to a depth of 10.
				if (depth <= 10) {
					v = v ?? Engine.Create(type);
					foreach (FieldInfo f in Engine.SerializedFields(type))
						if (Written(f)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType, depth + 1); }
				}
				w.WriteEndObject();
			}
		}

		// Fields missing from the JSON keep their values.
		static void Read(JsonObject json, Type type, object target, int depth) {
			foreach (FieldInfo f in Engine.SerializedFields(type))
				if (Written(f) && json.TryGetPropertyValue(f.Name, out JsonNode node) && node != null
					&& Value(node, f.FieldType, f.GetValue(target), depth + 1, out object value))
					f.SetValue(target, value);
		}

		static bool Value(JsonNode node, Type type, object existing, int depth, out object value) {
			value = null;
			Type element = Engine.ElementType(type);
			if (element != null) {
				if (!(node is JsonArray a)) return false;
				IList list = type.IsArray ? Array.CreateInstance(element, a.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < a.Count; i++) {
					object x = null;
					if (a[i] == null || !Value(a[i], element, null, depth + 1, out x)) x = element.IsValueType ? Activator.CreateInstance(element) : null;
					if (type.IsArray) list[i] = x; else list.Add(x);
				}
				value = list;
				return true;
			}
			if (node is JsonObject o) {
				if (type.IsPrimitive || type == typeof(string) || type.IsEnum || depth > 10) return false;
				value = existing ?? Engine.Create(type);
				Read(o, type, value, depth);
				return true;
			}
			if (!(node is JsonValue v)) return false;
			JsonValueKind kind = v.GetValueKind();
			string text = kind == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
			if (type == typeof(string)) { value = text; return true; }
			if (type == typeof(bool)) {
				if (kind == JsonValueKind.True || kind == JsonValueKind.False) { value = kind == JsonValueKind.True; return true; }
				if (!bool.TryParse(text, out bool b)) return false;
				value = b;
				return true;
			}
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return false;
			try {
				if (type == typeof(float)) value = (float)d;
				else if (type == typeof(double)) value = d;
				else if (type.IsEnum) value = Enum.ToObject(type, (long)d);
				else if (type.IsPrimitive) value = decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal m)
					? Convert.ChangeType(decimal.Truncate(m), type, CultureInfo.InvariantCulture) : Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
				else return false;
			} catch (Exception e) when (e is OverflowException || e is InvalidCastException) {
				return false;
			}
			return true;
		}
	}
}
