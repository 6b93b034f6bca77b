// Stand-in for the Android Native plug-in's Google Play games services (connection, leaderboards, achievements):
// no real sign-in. Connect signs in the player GooglePlay.json names at once; leaderboards keep that
// player's best submitted score while the program runs; achievements are the ones GooglePlay.json lists.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SA.Android.GMS.Common
{
	public enum GP_ConnectionResultCode { SUCCESS = 0, SIGN_IN_REQUIRED = 4, NETWORK_ERROR = 7, CANCELED = 13 }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }
public enum GPCollectionType { GLOBAL, FRIENDS }
public enum GPBoardTimeSpan { ALL_TIME, TODAY, WEEK }
public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }

public class GooglePlayConnectionResult
{
	public SA.Android.GMS.Common.GP_ConnectionResultCode code;
	public bool IsSuccess => code == SA.Android.GMS.Common.GP_ConnectionResultCode.SUCCESS;
}

public class GooglePlayResult
{
	public bool IsSucceeded;
	public string Message = "";
}

public class GP_LeaderboardResult : GooglePlayResult
{
	public GPLeaderBoard Leaderboard;
}

public class GooglePlayConnection
{
	public static readonly GooglePlayConnection Instance = new GooglePlayConnection();
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

	public void Connect()
	{
		State = GPConnectionState.STATE_CONNECTED;
		ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult { code = SA.Android.GMS.Common.GP_ConnectionResultCode.SUCCESS });
	}

	public void Disconnect() { State = GPConnectionState.STATE_DISCONNECTED; }

	internal static bool Connected => State == GPConnectionState.STATE_CONNECTED;
}

public class GooglePlayerTemplate
{
	public string name = "";
}

public class GPScore
{
	public long LongScore;
	public GooglePlayerTemplate Player = new GooglePlayerTemplate();
}

// Every span and collection holds the one player's score.
public class GPLeaderBoard
{
	public string Id = "";
	internal readonly List<GPScore> scores = new List<GPScore>();

	public GPScore GetScore(int rank, GPBoardTimeSpan timeSpan, GPCollectionType collection) => rank >= 1 && rank <= scores.Count ? scores[rank - 1] : null;
}

public class GPAchievement
{
	public string Id = "";
	public GPAchievementState State = GPAchievementState.STATE_HIDDEN;
}

public class GooglePlayManager
{
	static readonly JObject game = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GooglePlay", "GooglePlay.json")));
	public static GooglePlayManager instance = new GooglePlayManager();
	public static GooglePlayManager Instance => instance;
	public static event Action<GooglePlayResult> ActionScoresListLoaded;
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	public List<GPAchievement> Achievements = new List<GPAchievement>();
	readonly Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();

	GooglePlayManager()
	{
		// Every listed achievement starts out revealed in this stub, whatever its state on Google
		// Play would be.
		foreach (JToken id in game["achievements"]) Achievements.Add(new GPAchievement { Id = (string)id, State = GPAchievementState.STATE_REVEALED });
	}

	// A fresh device and player account (a test's new session): signed out, no scores, nothing unlocked.
	public static void Reset()
	{
		GooglePlayConnection.Instance.Disconnect();
		instance = new GooglePlayManager();
	}

	public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
	{
		// Fetches nothing and ignores all its arguments; it only reports success while connected,
		// whereas the plug-in loads the board's scores from Google Play.
		ActionScoresListLoaded?.Invoke(new GooglePlayResult { IsSucceeded = GooglePlayConnection.Connected });
	}

	// A board nobody has submitted to is not known.
	public GPLeaderBoard GetLeaderBoard(string leaderboardId) => boards.TryGetValue(leaderboardId, out GPLeaderBoard board) ? board : null;

	// The player's best score stays on the board, ranked among the others.
	public void SubmitScoreById(string leaderboardId, long score)
	{
		if (GooglePlayConnection.Connected) {
			if (!boards.ContainsKey(leaderboardId)) boards[leaderboardId] = new GPLeaderBoard { Id = leaderboardId };
			List<GPScore> scores = boards[leaderboardId].scores;
			string player = (string)game["player"];
			GPScore mine = scores.Find(s => s.Player.name == player);
			if (mine == null) scores.Add(mine = new GPScore { LongScore = score, Player = new GooglePlayerTemplate { name = player } });
			mine.LongScore = Math.Max(mine.LongScore, score);
			scores.Sort((a, b) => b.LongScore.CompareTo(a.LongScore));
		}
		ActionScoreSubmited?.Invoke(new GP_LeaderboardResult { IsSucceeded = GooglePlayConnection.Connected, Leaderboard = GetLeaderBoard(leaderboardId) ?? new GPLeaderBoard { Id = leaderboardId } });
	}

	public void ShowAchievementsUI()
	{
		// Only logs each achievement's state in this stub; the plug-in opens Google Play's
		// achievements screen.
		foreach (GPAchievement a in Achievements) Debug.Log("Google Play achievement " + a.Id + ": " + (a.State == GPAchievementState.STATE_UNLOCKED ? "unlocked" : "locked"));
	}

	public void LoadAchievements()
	{
		ActionAchievementsLoaded?.Invoke(new GooglePlayResult { IsSucceeded = GooglePlayConnection.Connected });
	}

	public GPAchievement GetAchievement(string achievementId) => Achievements.Find(a => a.Id == achievementId);

	public void UnlockAchievementById(string achievementId)
	{
		GPAchievement achievement = GetAchievement(achievementId);
		if (GooglePlayConnection.Connected && achievement != null) achievement.State = GPAchievementState.STATE_UNLOCKED;
	}
}
