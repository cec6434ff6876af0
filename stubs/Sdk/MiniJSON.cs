// Stand-in for MiniJSON and its MiniJsonExtensions: the work is handed to Newtonsoft.Json.
// jsonDecode gives a Hashtable for an object, an ArrayList for an array, null for bad JSON.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
	public static object jsonDecode(string json)
	{
		try
		{
			return Plain(JToken.Parse(json));
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Plain(JToken token)
	{
		JObject obj = token as JObject;
		if (obj != null)
		{
			Hashtable table = new Hashtable();
			foreach (JProperty property in obj.Properties()) table[property.Name] = Plain(property.Value);
			return table;
		}
		JArray array = token as JArray;
		if (array != null)
		{
			ArrayList list = new ArrayList();
			foreach (JToken item in array) list.Add(Plain(item));
			return list;
		}
		return ((JValue)token).Value;
	}
}

public static class MiniJsonExtensions
{
	public static string toJson(this Dictionary<string, string> obj)
	{
		return JsonConvert.SerializeObject(obj);
	}
}
