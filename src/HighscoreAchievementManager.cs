/*
 * Keeps Google Play leaderboard scores and achievements in step with the device. A score is first
 * saved in ObscuredPrefs under per-mode keys with a not-synched flag, then sent if the player is
 * connected. Otherwise a connection is started, and on success SynchHighscores resends every
 * pending score. OnScoreSubmited clears a mode's flag only when its board accepts the score. For
 * achievements, the requested type is held in a field while the list loads, and the callback
 * unlocks the match and slides in a pooled banner.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using PathologicalGames;
using DG.Tweening;

public class HighscoreAchievementManager : MonoBehaviour {

	public static HighscoreAchievementManager Instance {get; private set;}

	private string highscoreNormalModeAndroid = "YOUR_GOOGLEPLAY_LEADERBOARD_ID_NORMAL";
	private string highscoreExpertModeAndroid = "YOUR_GOOGLEPLAY_LEADERBOARD_ID_EXPERT";

	public enum ScoreType { normal, expert }
	public ScoreType scoreType;
	public int score;

	public enum AchievementType { completeNormal, completeExpert, completeDaily, flyingLeap, doubleBomb, killChain, lure }
	public AchievementType achievementType;

	void Awake()
	{
		// Only one instance survives scene loads; a later copy destroys its own object and returns
		// before claiming Instance.
		if (Instance != null && Instance != this) { Destroy(gameObject); return; }
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		// Clears Instance only when it is this object, so a destroyed duplicate leaves the
		// surviving one registered.
		if (Instance == this)
			Instance = null;
	}
	
	void Start () {
		// Runs only after an earlier successful sign-in set authBefore. When already connected,
		// pending scores are sent at once; otherwise a connection is tried unless auto-login was
		// turned off.
		if(ObscuredPrefs.GetBool("authBefore")){
			if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
				SynchHighscores();
			else if(!ObscuredPrefs.GetBool("androidDisableAutoLogin"))
				GooglePlayConnection.Instance.Connect();
		}
	}

	// A mode with no kept score counts as synched, so no empty score is sent.
	public void SynchHighscores(){
		if(!ObscuredPrefs.GetBool("highscoreSynchedForlastGame"+ScoreType.normal, true)){
			score = ObscuredPrefs.GetInt("lastGameHighscore"+ScoreType.normal);
			scoreType = ScoreType.normal;
			SubmitScore(score, scoreType);
		}

		if(!ObscuredPrefs.GetBool("highscoreSynchedForlastGame"+ScoreType.expert, true)){
			score = ObscuredPrefs.GetInt("lastGameHighscore"+ScoreType.expert);
			scoreType = ScoreType.expert;
			SubmitScore(score, scoreType);
		}
	}

	public void SubmitScore(int s, ScoreType t){	
		score = s;
		scoreType = t;
		// Each mode's score waits under its own keys until its board answers.
		ObscuredPrefs.SetBool("highscoreSynchedForlastGame"+t, false);
		ObscuredPrefs.SetInt("lastGameHighscore"+t, s);
		ObscuredPrefs.Save();
		// The score and flag are saved before this check, so a score that fails to send, or is
		// never sent, stays pending for SynchHighscores.
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED){
			// The handler removes itself after one result, and the answering board decides which
			// mode's flag changes.
			GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
			switch(scoreType){
			case ScoreType.normal:
				GooglePlayManager.instance.SubmitScoreById(highscoreNormalModeAndroid, score);
				break;
			case ScoreType.expert:
				GooglePlayManager.instance.SubmitScoreById(highscoreExpertModeAndroid, score);
				break;
			}
		}else{
			// Removing before adding keeps a single subscription when several scores are submitted
			// while offline.
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			GooglePlayConnection.Instance.Connect();


		}
	}

	void ActionConnectionResultReceived (GooglePlayConnectionResult result){
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;

		// A failed connection leaves the flags untouched, so the scores stay pending. Success
		// marks the player as signed in for Start and resends them.
		if(result.IsSuccess){
			ObscuredPrefs.SetBool("authBefore", true);
			ObscuredPrefs.Save();
			SynchHighscores();
		}
	}

	void OnScoreSubmited (GP_LeaderboardResult result){
		GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
		// Any leaderboard other than the expert one is treated as the normal mode.
		ScoreType type = result.Leaderboard.Id == highscoreExpertModeAndroid ? ScoreType.expert : ScoreType.normal;
		if(result.IsSucceeded){
			ObscuredPrefs.SetBool("highscoreSynchedForlastGame"+type, true);
		}else{
			ObscuredPrefs.SetBool("highscoreSynchedForlastGame"+type, false);
		}
		ObscuredPrefs.Save();

	}

	public void ReportAchievement(AchievementType type){
		// When not connected the request is dropped, not queued. The type waits in achievementType
		// for the callback, so a second report made before the list loads replaces the first.
		achievementType = type;
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED){
			GooglePlayManager.ActionAchievementsLoaded += OnAchievmentsLoaded;
			GooglePlayManager.instance.LoadAchievements();
		}
	}

	void OnAchievmentsLoaded(GooglePlayResult result) {
		GooglePlayManager.ActionAchievementsLoaded -= OnAchievmentsLoaded;
		
		string A1 = "YOUR_ACHIEVEMENT_ID_1"; //complete game normal mode
		string A2 = "YOUR_ACHIEVEMENT_ID_2"; //complete game expert mode
		string A3 = "YOUR_ACHIEVEMENT_ID_3"; //complete daily
		string A4 = "YOUR_ACHIEVEMENT_ID_4"; //flying Leap
		string A5 = "YOUR_ACHIEVEMENT_ID_5"; //double bomb
		string A6 = "YOUR_ACHIEVEMENT_ID_6"; //kill chain
		string A7 = "YOUR_ACHIEVEMENT_ID_7"; //lure
		
		if(result.IsSucceeded) {
			// Unlocks only the achievement whose ID matches the requested type and skips it if it
			// is already unlocked, so the banner appears once.
			foreach(GPAchievement achievement in GooglePlayManager.Instance.Achievements) {
				GPAchievement ach = GooglePlayManager.Instance.GetAchievement(achievement.Id);
				
				//COMPLETE GAME NORMAL
				if(ach.Id == A1 && achievementType == AchievementType.completeNormal && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A1);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}

				//COMPLETE GAME EXPERT
				if(ach.Id == A2 && achievementType == AchievementType.completeExpert && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A2);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}

				//COMPLETE DAILY
				if(ach.Id == A3 && achievementType == AchievementType.completeDaily && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A3);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}

				//FLYING LEAP
				if(ach.Id == A4 && achievementType == AchievementType.flyingLeap && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A4);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}
				
				//DOUBLE BOMB
				if(ach.Id == A5 && achievementType == AchievementType.doubleBomb && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A5);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}

				//KILL CHAIN
				if(ach.Id == A6 && achievementType == AchievementType.killChain && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A6);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}

				//LURE
				if(ach.Id == A7 && achievementType == AchievementType.lure && ach.State != GPAchievementState.STATE_UNLOCKED ) {
					GooglePlayManager.instance.UnlockAchievementById(A7);
					StartCoroutine(CoDisplayAchievementUI(achievementType));
				}

			}
		}
	}

	public IEnumerator CoDisplayAchievementUI(AchievementType type){
		// Takes the banner from the pool and parks it above the view, at local y 1000 under the
		// game anchor.
		AchievementUIController aUI = PoolManager.Pools["Pool"].Spawn("AchievementUI").GetComponent<AchievementUIController>();
		aUI.transform.parent = GameController.Instance.gameAnchor;
		aUI.transform.localPosition = new Vector3(0, 1000, 0);

		string text = LanguageManager.GetText("achievement.complete");
		// The text is the shared prefix plus the entry for the enum name; for example, flyingLeap
		// reads achievement.complete then achievement.flyingLeap.
		text += LanguageManager.GetText("achievement." + type.ToString());
		
		aUI.text.SetText(text);
		aUI.MoveToLayer(GameController.Instance.layerManager.GetNextHighestSortingLayer()+26);
		// Slides down to y -180 in 0.5 s with an overshoot, stays 3 s, then leaves upward in 0.3
		// s. The 1 s wait lets that tween finish before the banner goes back to the pool.
		aUI.transform.DOLocalMove(new Vector3(0, -180, 0), 0.5f).SetEase(Ease.OutBack);

		yield return new WaitForSeconds(3f);

		aUI.transform.DOLocalMove(new Vector3(0, 500, 0), 0.3f).SetEase(Ease.InSine);
		yield return new WaitForSeconds(1f);
		PoolManager.Pools["Pool"].Despawn(aUI.transform, PoolManager.Pools["Pool"].transform);
	}
}
