/*
 * Bridges the trophy screen to Google Play. Init connects, and the connection result starts a
 * first friends leaderboard request through TrophyController. TrophyController in turn calls
 * RequestHighscores, which loads scores and reports back through DisplayHighscore or
 * DisplayErrorText. Each handler removes itself on entry, so one subscription answers one request,
 * and results are ignored unless the trophy scene is still the current scene.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AndroidHighscoreManager : MonoBehaviour {

	public TrophyController trophyController;

	public void Init() {
		
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayConnection.Instance.Connect();

	}
	
	private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {

		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;

		if (LoadManager.GetCurrentScene() == "TrophyScene") {
			
			if (result.IsSuccess) {
				// Records a past successful sign-in in ObscuredPrefs under the key authBefore.
				ObscuredPrefs.SetBool("authBefore", true);
				ObscuredPrefs.Save();
				trophyController.RequestHighscore(GK_CollectionType.FRIENDS, TrophyController.LeaderBoardType.scoreNormal);
			}
			else {
				trophyController.DisplayErrorText(TrophyController.ErrorType.authFailed);
			}
			
		}
		
	}

	public void RequestHighscores(GPCollectionType reach, string selectedleaderBoardID) {

		GooglePlayManager.ActionScoresListLoaded += ActionScoreRequestReceived;
		GooglePlayManager.instance.LoadTopScores(selectedleaderBoardID, GPBoardTimeSpan.ALL_TIME, reach, 30);
		
	}
	
	private void ActionScoreRequestReceived(GooglePlayResult result) {

		GooglePlayManager.ActionScoresListLoaded -= ActionScoreRequestReceived;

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
