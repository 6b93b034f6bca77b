// Stand-in for the Android Native plug-in's Google Play games services (connection, leaderboards, achievements); for now it only compiles: nothing connects.
using System;
using System.Collections.Generic;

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

public class GP_LeaderboardResult : GooglePlayResult { }

public class GooglePlayConnection
{
	public static readonly GooglePlayConnection Instance = new GooglePlayConnection();
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

	public void Connect() { }
	public void Disconnect() { State = GPConnectionState.STATE_DISCONNECTED; }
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

public class GPLeaderBoard
{
	public GPScore GetScore(int rank, GPBoardTimeSpan timeSpan, GPCollectionType collection) => null;
}

public class GPAchievement
{
	public string Id = "";
	public GPAchievementState State = GPAchievementState.STATE_HIDDEN;
}

public class GooglePlayManager
{
	public static readonly GooglePlayManager instance = new GooglePlayManager();
	public static GooglePlayManager Instance => instance;
	public static event Action<GooglePlayResult> ActionScoresListLoaded;
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	public List<GPAchievement> Achievements = new List<GPAchievement>();

	public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults) { }
	public GPLeaderBoard GetLeaderBoard(string leaderboardId) => null;
	public void SubmitScoreById(string leaderboardId, long score) { }
	public void ShowAchievementsUI() { }
	public void LoadAchievements() { }
	public GPAchievement GetAchievement(string achievementId) => Achievements.Find(a => a.Id == achievementId);
	public void UnlockAchievementById(string achievementId) { }
}
