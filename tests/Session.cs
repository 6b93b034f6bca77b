using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// Opens the example's game on a clean engine and a prefs file of its own.
public static class Session
{
	public static string Open(Action<string> prefs = null)
	{
		EngineHost.Reset();
		string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		Environment.SetEnvironmentVariable("GAME_PREFS_FILE", file);
		ObscuredPrefs.Reload();
		prefs?.Invoke(file);
		return Host.Start();
	}
}
