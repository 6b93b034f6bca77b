/*
 * Mirrors the Google Play manager for Game Center. Init authenticates, and success starts a
 * friends request for the normal board via TrophyController. RequestHighscores loads ranks 1 to 50
 * of all-time scores, then hands success or failure back to TrophyController. Handlers unsubscribe
 * themselves before acting and do nothing if the current scene is no longer the trophy scene.
 */
using UnityEngine;

public class GCHighscoreManager : MonoBehaviour {

	public TrophyController trophyController;

	public void Init() {
		
		GameCenterManager.OnAuthFinished += GameCenterManager_OnAuthFinished;
		GameCenterManager.Init();
		
	}

	private void GameCenterManager_OnAuthFinished (ISN_Result result) {
		
		GameCenterManager.OnAuthFinished -= GameCenterManager_OnAuthFinished;

		if (LoadManager.GetCurrentScene() == "TrophyScene") {
			
			if (result.IsSucceeded) {
				trophyController.RequestHighscore(GK_CollectionType.FRIENDS, TrophyController.LeaderBoardType.scoreNormal);
			}
			else {
				trophyController.DisplayErrorText(TrophyController.ErrorType.authFailed);
			}
			
		}
		
	}

	public void RequestHighscores(GK_CollectionType reach, string selectedleaderBoardID) {

		GameCenterManager.OnScoresListLoaded += GameCenterManager_OnScoresListLoaded;
		GameCenterManager.LoadScore(selectedleaderBoardID, 1, 50, GK_TimeSpan.ALL_TIME, reach);

	}
	
	private void GameCenterManager_OnScoresListLoaded(GK_LeaderboardResult result) {

		GameCenterManager.OnScoresListLoaded -= GameCenterManager_OnScoresListLoaded;

		if (LoadManager.GetCurrentScene() == "TrophyScene") {
			
			if (result.IsSucceeded) {
				trophyController.DisplayHighscore();
			}
			else {
				trophyController.DisplayErrorText(TrophyController.ErrorType.leaderboardLoadFail);
			}
			
		}
		
	}

}
