using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// Opens the example's game on a clean engine, a signed-out Google Play and a prefs file of its own. The game's web requests
// go to the web server stand-in on this machine when online, else to a closed port (no internet).
public static class Session
{
	static int webPort;

	public static string Open(Action<string> prefs = null, bool online = false)
	{
		if (online && webPort == 0) webPort = WebServer.Start(0);
		EngineHost.Reset();
		GooglePlayManager.Reset();
		string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		Environment.SetEnvironmentVariable("GAME_PREFS_FILE", file);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + (online ? webPort : 9));
		ObscuredPrefs.Reload();
		prefs?.Invoke(file);
		return Host.Start();
	}
}
