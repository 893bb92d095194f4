// Stand-in for MiniJson (JSON decoding into plain objects), handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class MiniJson {
	// Objects become Dictionary<string, object>, arrays List<object>, numbers double; null when the text is not JSON.
	public static object JsonDecode(string json) {
		if (json == null) return null;
		try {
			using (JsonDocument doc = JsonDocument.Parse(json)) return Decode(doc.RootElement);
		} catch (JsonException) {
			return null;
		}
	}

	static object Decode(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				var d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Decode(p.Value);
				return d;
			case JsonValueKind.Array: return e.EnumerateArray().Select(Decode).ToList();
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
