// Stand-in for the iOS Native plug-in's Game Center manager; for now it only compiles: no sign-in result is reported.
using System;

public enum GK_CollectionType { GLOBAL, FRIENDS }
public enum GK_TimeSpan { TODAY, WEEK, ALL_TIME }

public class ISN_Result
{
	public bool IsSucceeded;
}

public class GK_LeaderboardResult : ISN_Result { }

public static class GameCenterManager
{
	public static event Action<ISN_Result> OnAuthFinished;
	public static event Action<GK_LeaderboardResult> OnScoresListLoaded;

	public static void Init() { }
	public static void LoadScore(string leaderboardId, int startRank, int length, GK_TimeSpan timeSpan, GK_CollectionType collection) { }
}
