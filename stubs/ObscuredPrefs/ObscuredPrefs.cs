// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: typed keys and values kept as plain JSON in the file GAME_PREFS_FILE (default prefs.json).
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		static JObject data;

		static string FilePath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_PREFS_FILE");
				return string.IsNullOrEmpty(path) ? "prefs.json" : path;
			}
		}

		static JObject Data => data ?? (data = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject());

		static T Get<T>(string key, JTokenType type, T defaultValue) => Data.TryGetValue(key, out JToken v) && v.Type == type ? v.ToObject<T>() : defaultValue;

		// host-facing: forgets what is in memory; the next call reads the file again
		public static void Reload() { data = null; }

		public static void Save() { File.WriteAllText(FilePath, Data.ToString()); }

		public static int GetInt(string key, int defaultValue = 0) => Get(key, JTokenType.Integer, defaultValue);
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static string GetString(string key, string defaultValue = "") => Get(key, JTokenType.String, defaultValue);
		public static void SetString(string key, string value) { Data[key] = value; }
		public static bool GetBool(string key, bool defaultValue = false) => Get(key, JTokenType.Boolean, defaultValue);
		public static void SetBool(string key, bool value) { Data[key] = value; }
	}
}
