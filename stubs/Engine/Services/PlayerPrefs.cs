// Stand-in for the Unity engine: PlayerPrefs, kept in one JSON file (PlayerPrefs.json) under
// Application.persistentDataPath. The file is read at the first use and written on each change,
// so progress survives a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store s_Store;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Store Data
		{
			get
			{
				if (s_Store == null)
					s_Store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
				return s_Store;
			}
		}

		// Drops what was read, so that the next use reads the file again.
		internal static void Forget()
		{
			s_Store = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return Data.ints.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Data.strings.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Remove(key);
			Data.ints[key] = value;
			Save();
		}

		public static void SetString(string key, string value)
		{
			Remove(key);
			Data.strings[key] = value;
			Save();
		}

		static void Remove(string key)
		{
			Data.ints.Remove(key);
			Data.strings.Remove(key);
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
		}
	}
}
