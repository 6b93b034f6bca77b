using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Texts come from texts.json in the program's folder: an object of languages, each an object
/// of key to text. The default language is loaded when a text is asked for before
/// LoadLanguageFile has run.
/// </summary>
public static class LanguageManager {
	private static Dictionary<string, string> texts;

	public static void LoadLanguageFile(Language language) {
		string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "texts.json");
		Dictionary<string, Dictionary<string, string>> languages = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path));
		texts = languages[language.ToString()];
	}

	public static string GetText(string key) {
		if(texts == null) {
			LoadLanguageFile(Language.english);
		}
		return texts[key];
	}
}
