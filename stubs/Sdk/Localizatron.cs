// Stand-in for the Localizatron localisation asset: looks keys up in the locale file of the chosen
// language, a JSON object key -> text at Resources "Localizatron/Locale/<code>" (e.g. "en-US"),
// English when there is no file for the code. Placeholders in texts are written {name}.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class Localizatron : HESingleton<Localizatron>
{
	const string LocalePath = "Localizatron/Locale/";
	const string DefaultLanguage = "en-US";

	Dictionary<string, string> _texts;

	static Localizatron()
	{
		ServiceLog.Resetting += () => Instance._texts = null;
	}

	public void SetLanguage(string code)
	{
		TextAsset asset = Resources.Load<TextAsset>(LocalePath + code);
		if (asset == null) asset = Resources.Load<TextAsset>(LocalePath + DefaultLanguage);
		_texts = asset == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
	}

	// A missing key gives the key itself.
	public string Translate(string key)
	{
		if (_texts == null) SetLanguage(DefaultLanguage);
		string text;
		return _texts.TryGetValue(key, out text) ? text : key;
	}

	public string Translate(string key, string name, string value)
	{
		return Translate(key).Replace("{" + name + "}", value);
	}

	public string Translate(string key, string[] names, string[] values)
	{
		string text = Translate(key);
		for (int i = 0; i < names.Length; i++) text = text.Replace("{" + names[i] + "}", values[i]);
		return text;
	}
}
