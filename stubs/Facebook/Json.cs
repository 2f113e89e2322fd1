// Stand-in for MiniJSON as the Facebook Unity SDK ships it (Facebook.MiniJSON.Json): plain
// objects to and from JSON text. The reading and writing are Newtonsoft.Json's.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// JSON text to Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string,
		/// bool or null; null for text that is not JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				// Dates stay strings, as plain JSON has none.
				using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
					return ToPlain(JToken.Load(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// The reverse: dictionaries, lists, numbers, strings, bools and null to JSON text.
		/// </summary>
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
						dictionary[property.Name] = ToPlain(property.Value);
					return dictionary;
				case JTokenType.Array:
					List<object> list = new List<object>();
					foreach (JToken item in token)
						list.Add(ToPlain(item));
					return list;
				case JTokenType.Integer:
					// Too big for a long, a number is given as a double.
					object value = ((JValue)token).Value;
					return value is long ? value : (double)token;
				case JTokenType.Float:
					return (double)token;
				case JTokenType.String:
					return (string)token;
				case JTokenType.Boolean:
					return (bool)token;
				default:
					return null;
			}
		}
	}
}
