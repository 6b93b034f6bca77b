// Stand-in for the iOS Native plug-in's Game Center manager: no real sign-in. Init authenticates the player
// at once; loading scores succeeds once authenticated.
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

	static bool authenticated;

	public static void Init()
	{
		authenticated = true;
		OnAuthFinished?.Invoke(new ISN_Result { IsSucceeded = true });
	}

	public static void LoadScore(string leaderboardId, int startRank, int length, GK_TimeSpan timeSpan, GK_CollectionType collection)
	{
		OnScoresListLoaded?.Invoke(new GK_LeaderboardResult { IsSucceeded = authenticated });
	}
}
