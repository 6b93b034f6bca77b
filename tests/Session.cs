using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// Opens the example's game on a clean engine and a prefs file of its own. The game's web requests
// go to a closed port on this machine, so the game sees no internet.
public static class Session
{
	public static string Open(Action<string> prefs = null)
	{
		EngineHost.Reset();
		string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		Environment.SetEnvironmentVariable("GAME_PREFS_FILE", file);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		ObscuredPrefs.Reload();
		prefs?.Invoke(file);
		return Host.Start();
	}
}
