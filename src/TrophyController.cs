/*
 * Runs the leaderboard screen. Awake wires the buttons and sizes the scroll area to the screen
 * height, Start launches the internet and Google Play sign-in check, and the board buttons then
 * request and list scores. Every request goes through RequestHighscore, which clears old rows,
 * records the board and reach, and asks AndroidHighscoreManager to load top scores. That manager
 * answers with DisplayHighscore or DisplayErrorText. DisplayHighscore rereads the board by
 * selectedLeaderBoardIDAndroid and highscoreReachAndroid, so these fields must still describe the
 * pending request when the answer arrives. errorText doubles as the status line for loading, empty
 * and error states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TrophyController : MonoBehaviour {

	public enum ErrorType {

		loading,
		authFailed,
		leaderboardEmpty,
		noinet,
		leaderboardLoadFail,
		empty,
		androidLogin

	}

	public enum LeaderBoardType {

		scoreNormal,
		scoreExpert

	}

	public tk2dUIItem normalFriendsButton;
	public tk2dUIItem normalWorldButton;
	public tk2dUIItem expertFriendsButton;
	public tk2dUIItem expertWorldButton;
	public tk2dTextMesh normalFriendsText;
	public tk2dTextMesh normalWorldText;
	public tk2dTextMesh expertFriendsText;
	public tk2dTextMesh expertWorldText;
	public tk2dTextMesh errorText;

	public tk2dUIItem closeButton;

	public tk2dUIItem androidAchievementButton;

	public tk2dUIScrollableArea scrollUI;
	public Transform content;
	public GameObject highscoreItemPrefab;
	public List<ResultItemController> highscoreItems = new List<ResultItemController>();

	public GCHighscoreManager gcHighscoreManager;
	public OverlayController overlayController;
	public AndroidHighscoreManager androidHighscoreManager;

	public string selectedLeaderBoardID;
	public LeaderBoardType leaderBoardType;
	public GK_CollectionType highscoreReach;

	public string selectedLeaderBoardIDAndroid;
	public GPLeaderBoard leaderBoardTypeAndroid;
	public GPCollectionType highscoreReachAndroid;

	private string leaderBoardIDNormal = "YOUR_GAMECENTER_LEADERBOARD_ID_NORMAL";
	private string leaderBoardIDExpert = "YOUR_GAMECENTER_LEADERBOARD_ID_EXPERT";

	private string leaderBoardIDNormalAndroid = "YOUR_GOOGLEPLAY_LEADERBOARD_ID_NORMAL";
	private string leaderBoardIDExpertAndroid = "YOUR_GOOGLEPLAY_LEADERBOARD_ID_EXPERT";

	public void DisplayErrorText(ErrorType type) {

		// The enum member name forms the localisation key: authFailed reads
		// trophy.error.authFailed, so renaming a member changes the text looked up.
		errorText.SetText(LanguageManager.GetText("trophy.error." + type.ToString()));

	}

	private void Close() {
		StartCoroutine(CoChangeScene());
	}

	private void AndroidAchievement() {
		GooglePlayManager.instance.ShowAchievementsUI();
	}
	
	private IEnumerator CoChangeScene() {

		// Covers the screen with the same overlay id and colour that Awake hides, waits one
		// second, then loads the main scene.
		overlayController.DisplayOverlay(99, new Color32(16, 10, 8, 255));
		yield return new WaitForSeconds(1);
		LoadManager.LoadScene("MainScene");
	}

	public void Awake() {
		
		// Buttons call these private methods by name through SendMessage, so the strings must
		// match the method names exactly.
		normalFriendsButton.sendMessageTarget = gameObject;
		normalFriendsButton.SendMessageOnClickMethodName = "NormalFriends";
		normalWorldButton.sendMessageTarget = gameObject;
		normalWorldButton.SendMessageOnClickMethodName = "NormalWorld";
		expertFriendsButton.sendMessageTarget = gameObject;
		expertFriendsButton.SendMessageOnClickMethodName = "ExpertFriends";
		expertWorldButton.sendMessageTarget = gameObject;
		expertWorldButton.SendMessageOnClickMethodName = "ExpertWorld";
		closeButton.sendMessageTarget = gameObject;
		closeButton.SendMessageOnClickMethodName = "Close";

		androidAchievementButton.sendMessageTarget = gameObject;
		androidAchievementButton.SendMessageOnClickMethodName = "AndroidAchievement";
		// The achievements button stays unclickable until the connectivity check finds Google Play
		// connected.
		androidAchievementButton.GetComponent<BoxCollider>().enabled = false;
		

		normalFriendsText.SetText(LanguageManager.GetText("button.friends"));
		normalWorldText.SetText(LanguageManager.GetText("button.world"));
		expertFriendsText.SetText(LanguageManager.GetText("button.friends"));
		expertWorldText.SetText(LanguageManager.GetText("button.world"));


		// Visible scroll height by screen height: 1920 gives 1520, 2048 or 1024 gives 1648, and
		// anything else keeps 1872.
		int activeHeight = 1872;

		if (UIUtility.GetScreenHeight() == 1920) {
			activeHeight = UIUtility.GetScreenHeight() - 400;
		}
		else if (UIUtility.GetScreenHeight() == 2048 || UIUtility.GetScreenHeight() == 1024) {
			activeHeight = 1648;
		}

		scrollUI.VisibleAreaLength = activeHeight;

		BoxCollider boxCollider = scrollUI.GetComponent<BoxCollider>();
		boxCollider.size = new Vector3(boxCollider.size.x, activeHeight, 0);
		// A centre at half the width and minus half the height makes the collider extend right and
		// down from the scroll area's origin; with a height of 1520 the centre y is -760.
		boxCollider.center = new Vector3(boxCollider.size.x / 2, boxCollider.size.y / 2 * -1, 0);

		StartCoroutine(overlayController.CoHideOverlay(99, new Color32(16, 10, 8, 255)));

	}
	
	private void Start() {

		StartCoroutine(CoCheckGameCenter());
		DisplayErrorText(ErrorType.loading);

	}

	private void Test() {
	
		DisplayErrorText(ErrorType.empty);

		// Fills the list with 30 placeholder rows laid out the same way as DisplayHighscore.
		int startXPos = 590;
		int itemYSpacing = -160;
		int itemYPos = itemYSpacing;

		int generationLimit = 50;

		generationLimit = 30;

		for (int i = 1; i <= generationLimit; i++) {

			ResultItemController result = Object.Instantiate(highscoreItemPrefab).GetComponent<ResultItemController>();
			result.transform.parent = content;
			result.transform.localPosition = new Vector3(startXPos, itemYPos, 3f);
			result.rankText.SetText(i.ToString() + ".");
			result.scoreText.SetText("99");
			result.depthText.SetText("99");
			result.playerText.SetText("USER");
			itemYPos += itemYSpacing;
			
			highscoreItems.Add(result);
			
		}

		if (highscoreItems.Count > 0) {
			scrollUI.CalculateContentLength(40f);
		}

	}

	private IEnumerator CoCheckGameCenter() {

		bool InternetConnectivity = false;
		
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			Debug.Log("no network");
		} 
		else {
			// Reachability only says a network interface exists, so a real request confirms
			// access; any error string or exception counts as offline.
			WWW www = new WWW("http://www.google.com");
			yield return www;
			
			try {
				if (!string.IsNullOrEmpty(www.error)) {
					InternetConnectivity = false;
				}
				else {
					InternetConnectivity = true;
				}
			}
			catch {
				InternetConnectivity = false;
			}
			www.Dispose();
		}
		
		if (InternetConnectivity == true) {

			// When the device is online but not signed in to Google Play, the login message is
			// shown instead of requesting scores.
			if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
				androidAchievementButton.GetComponent<BoxCollider>().enabled = true;
				RequestHighscore(GK_CollectionType.FRIENDS, LeaderBoardType.scoreNormal);
			}
			else {
				DisplayErrorText(ErrorType.androidLogin);
			}
		}
		else {
			DisplayErrorText(ErrorType.noinet);
		}
	}

	private void NormalFriends() {
		RequestHighscore(GK_CollectionType.FRIENDS, LeaderBoardType.scoreNormal);
	}
	
	private void NormalWorld() {
		RequestHighscore(GK_CollectionType.GLOBAL, LeaderBoardType.scoreNormal);
	}
	
	private void ExpertFriends() {
		RequestHighscore(GK_CollectionType.FRIENDS, LeaderBoardType.scoreExpert);
	}
	
	private void ExpertWorld() {
		RequestHighscore(GK_CollectionType.GLOBAL, LeaderBoardType.scoreExpert);
	}
	
	public void RequestHighscore(GK_CollectionType hr, LeaderBoardType lbt) {

		// Rows from the previous board are destroyed first so a new request never stacks on old
		// entries.
		if (highscoreItems.Count > 0) {
			foreach (ResultItemController item in highscoreItems) {
				Destroy(item.gameObject);
			}
			highscoreItems.Clear();
		}

		DisplayErrorText(ErrorType.loading);
		// Resets the content's y to 0 so the new list starts scrolled to the top.
		content.transform.localPosition = new Vector3(content.transform.localPosition.x, 0, content.transform.localPosition.z);

		leaderBoardType = lbt;
		highscoreReach = hr;
		// Game Center reach is mapped to Google Play: FRIENDS stays FRIENDS, and any other value
		// becomes GLOBAL.
		highscoreReachAndroid = hr == GK_CollectionType.FRIENDS ? GPCollectionType.FRIENDS : GPCollectionType.GLOBAL;

		switch(leaderBoardType) {

			case LeaderBoardType.scoreNormal:
				selectedLeaderBoardID = leaderBoardIDNormal;
				selectedLeaderBoardIDAndroid = leaderBoardIDNormalAndroid;
				break;

			case LeaderBoardType.scoreExpert:
				selectedLeaderBoardID = leaderBoardIDExpert;
				selectedLeaderBoardIDAndroid = leaderBoardIDExpertAndroid;
				break;

		}

		// Only the Google Play path is used, with hr mapped to highscoreReachAndroid.
		androidHighscoreManager.RequestHighscores(highscoreReachAndroid, selectedLeaderBoardIDAndroid);

	}

	public void DisplayHighscore() {

		// Looks up the board by the selected Android ID; a null board shows the empty-leaderboard
		// message.
		GPLeaderBoard board = GooglePlayManager.instance.GetLeaderBoard(selectedLeaderBoardIDAndroid);

		if (board != null) {

			DisplayErrorText(ErrorType.empty);
			
			int startXPos = 590;
			int itemYSpacing = -160;
			int itemYPos = itemYSpacing;
			
			int generationLimit = 50;
			
			generationLimit = 30;
			
			// Ranks 1 to 30 are queried. Rank numbers come from i, while y positions advance only
			// for ranks that returned a score, so missing ranks leave no gaps.
			for (int i = 1; i <= generationLimit; i++) {
				
				GPScore score = board.GetScore(i, GPBoardTimeSpan.ALL_TIME, highscoreReachAndroid);
				
				if (score != null) {
					
					ResultItemController result = Object.Instantiate(highscoreItemPrefab).GetComponent<ResultItemController>();
					result.transform.parent = content;
					result.transform.localPosition = new Vector3(startXPos, itemYPos, 3f);
					result.rankText.SetText(i.ToString() + ".");
					
					string scoreString = score.LongScore.ToString();
					// The stored value packs two parts: the last three digits are the score, and
					// the rest minus its first digit is the depth. Example: 1012045 shows score
					// 45, with leading zeros dropped by int.Parse, and depth 012. Values need at
					// least four digits, or Substring or Remove throws.
					string scoreOnlyScorePart = scoreString.Substring(scoreString.Length - 3, 3);
					result.scoreText.SetText(int.Parse(scoreOnlyScorePart).ToString());
					
					string scoreOnlyDepthPart = scoreString.Remove(scoreString.Length - 3, 3);
					scoreOnlyDepthPart = scoreOnlyDepthPart.Remove(0, 1);
					result.depthText.SetText(scoreOnlyDepthPart);
					
					string displayPlayerName = score.Player.name;
					// Strips every character that is not an ASCII letter, digit or whitespace from
					// the player name.
					string filteredPlayerName = Regex.Replace(displayPlayerName, @"[^0-9a-zA-Z\s]+", string.Empty);
					result.playerText.SetText(filteredPlayerName);
					
					itemYPos += itemYSpacing;
					
					highscoreItems.Add(result);
					
				}

			}
			
			// Content length is recalculated only when at least one row was created.
			if (highscoreItems.Count > 0) {
				scrollUI.CalculateContentLength(40f);
			}

		}
		else {
			DisplayErrorText(ErrorType.leaderboardEmpty);
		}

	}

}
