using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The tutorial, one step at a time: a text bubble (text key tutorial.step.n) and an arrow at what
/// the step asks for. The game's own checks of tutorialStep move a step that waits for the player
/// on; a step that only tells something holds input and moves on by itself.
/// </summary>
public class TutorialController : MonoBehaviour {
	public int tutorialStep;

	GameController GC { get { return GameController.Instance; } }

	List<TextBubble> textBubbles = new List<TextBubble>();
	List<TutorialArrow> tutorialArrows = new List<TutorialArrow>();

	static readonly int[] toldSteps = { 0, 1, 5, 7, 9, 10, 13, 15, 17, 21, 24, 27, 31 };
	const int lastStep = 31;
	const float tellTime = 3f;
	const float bubbleTime = 0.5f;
	// Set while a step that tells holds input; the next step that waits gives it back.
	bool inputHeld;

	// What each step's arrow points at: a board tile "x,y", an action button, the exit, or nothing.
	static readonly string[] arrowTargets = {
		"", "", "shield", "1,3", "1,6", "", "3,6", "1,6", "1,6", "", "",
		"3,1", "hook", "8,1", "8,1", "5,1", "5,1", "", "", "8,4", "leap",
		"", "8,6", "8,8", "6,8", "6,8", "2,8", "2,5", "throw", "2,5", "2,5", "exit"
	};

	void Start() {
		if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
			StartCoroutine(CoNextTutorialStep());
		}
	}

	/// <summary>
	/// Shows the current step. After the last enemy of a fight dies, the enemy turn hands on no
	/// turn (the game would lead the player out), so the turns start again here.
	/// </summary>
	public IEnumerator CoNextTutorialStep() {
		RemoveAllTextBubbles();
		RemoveAllTutorialArrows();

		switch (tutorialStep) {
			case 9:
				GC.StartCoroutine(GC.CoNextTurn());
				break;
			case 18:
				if (!GC.units.Exists(u => u.isEnemy && !u.isDead)) {
					GC.StartCoroutine(GC.CoNextTurn());
					tutorialStep++;
				}
				break;
			case 7:
			case 15:
			case 17:
			case 24:
			case 27:
				// The step's enemies come in once the move that led to it is over and the turn is
				// the player's again.
				while (!(GC.canTap && GC.player.isBusy)) {
					yield return new WaitForEndOfFrame();
				}
				SpawnEnemies(tutorialStep);
				break;
		}

		int step = tutorialStep;
		CreateTextBubble(LanguageManager.GetText("tutorial.step." + step), GC.tileAnchor.TransformPoint(new Vector3(640, 110, 0)));
		CreateTutorialArrow(arrowTargets[step]);

		bool told = System.Array.IndexOf(toldSteps, step) >= 0;
		if (!told && !inputHeld) {
			yield break;
		}

		// Input stays held while a step tells, also when the turn comes back to the player, and
		// comes back once the bubble of the next step is up.
		float holdUntil = Time.time + (told ? tellTime : bubbleTime);
		while (Time.time < holdUntil) {
			GC.canTap = false;
			yield return new WaitForEndOfFrame();
		}
		inputHeld = told;
		if (!told) {
			GC.canTap = true;
			yield break;
		}

		if (step == lastStep) {
			RemoveAllTextBubbles();
			RemoveAllTutorialArrows();
			// The turns end here; the exit and the next level start their own.
			GC.StopAllCoroutines();
			GC.StartCoroutine(GC.CoMovePlayerToExit());
			yield break;
		}

		tutorialStep++;
		StartCoroutine(CoNextTutorialStep());
	}

	void SpawnEnemies(int step) {
		switch (step) {
			case 7:
				SpawnEnemy(Unit.UnitType.enemyRam, 1, 6);
				break;
			case 15:
				SpawnEnemy(Unit.UnitType.enemyMelee, 5, 1);
				break;
			case 17:
				SpawnEnemy(Unit.UnitType.enemyMelee, 4, 4);
				SpawnEnemy(Unit.UnitType.enemyArcher, 8, 4);
				break;
			case 24:
				SpawnEnemy(Unit.UnitType.enemyFlying, 6, 8);
				break;
			case 27:
				SpawnEnemy(Unit.UnitType.enemyBomb, 2, 5);
				break;
		}
	}

	/// <summary>
	/// A bubble that shows after delay seconds and goes by itself.
	/// </summary>
	public IEnumerator CoCreateTimedTextBubble(string text, Vector3 position, float delay) {
		yield return new WaitForSeconds(delay);
		TextBubble bubble = CreateTextBubble(text, position);
		yield return new WaitForSeconds(tellTime);
		if (textBubbles.Remove(bubble)) {
			bubble.StartCoroutine(bubble.CoRemove());
		}
	}

	public void RemoveAllTextBubbles() {
		foreach (TextBubble bubble in textBubbles) {
			bubble.StartCoroutine(bubble.CoRemove());
		}
		textBubbles.Clear();
	}

	public void RemoveAllTutorialArrows() {
		foreach (TutorialArrow arrow in tutorialArrows) {
			PoolManager.Pools["Pool"].Despawn(arrow.transform, PoolManager.Pools["Pool"].transform);
		}
		tutorialArrows.Clear();
	}

	TextBubble CreateTextBubble(string text, Vector3 position) {
		TextBubble bubble = PoolManager.Pools["Pool"].Spawn("TextBubble").GetComponent<TextBubble>();
		bubble.transform.parent = GC.gameAnchor;
		bubble.CreateTextBubble(text, new Color32(255, 255, 255, 255), position);
		textBubbles.Add(bubble);
		return bubble;
	}

	/// <summary>
	/// The arrow hangs above its target, as its child.
	/// </summary>
	void CreateTutorialArrow(string target) {
		Transform targetTransform = null;
		switch (target) {
			case "": return;
			case "shield": targetTransform = GC.uiController.shieldButton.transform; break;
			case "hook": targetTransform = GC.uiController.hookButton.transform; break;
			case "leap": targetTransform = GC.uiController.leapButton.transform; break;
			case "throw": targetTransform = GC.uiController.throwButton.transform; break;
			case "exit": targetTransform = GC.levelController.exit.transform; break;
			default:
				string[] xy = target.Split(',');
				targetTransform = GC.grid[int.Parse(xy[0]), int.Parse(xy[1])].transform;
				break;
		}
		TutorialArrow arrow = PoolManager.Pools["Pool"].Spawn("TutorialArrow").GetComponent<TutorialArrow>();
		arrow.transform.parent = targetTransform;
		arrow.transform.localPosition = new Vector3(0, 150, 0);
		arrow.PointTo();
		tutorialArrows.Add(arrow);
	}

	/// <summary>
	/// An enemy of one of the tutorial's types, set up as SpawnController sets one up.
	/// </summary>
	void SpawnEnemy(Unit.UnitType type, int x, int y) {
		Unit unit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
		unit.unitType = type;
		unit.moveUnit = unit.gameObject.AddComponent<MoveUnit>();
		unit.moveUnit.unit = unit;
		unit.stunUnit = unit.gameObject.AddComponent<StunUnit>();
		unit.pushUnit = unit.gameObject.AddComponent<PushUnit>();
		unit.hookUnit = unit.gameObject.AddComponent<HookUnit>();
		unit.hookUnit.unit = unit;
		unit.isEnemy = true;
		unit.gameObject.AddComponent<AI>();
		unit.sprite.SetSprite(type.ToString());
		unit.sprite.scale = new Vector3(1, 1, 1);
		unit.sprite.color = new Color32(255, 255, 255, 255);
		unit.transform.localScale = Vector3.one;

		string clip = "meleeAnim";
		switch (type) {
			case Unit.UnitType.enemyMelee:
				unit.gameObject.AddComponent<StabBehavior>();
				break;
			case Unit.UnitType.enemyArcher:
				unit.gameObject.AddComponent<ShootBehavior>();
				clip = "rangedAnim";
				break;
			case Unit.UnitType.enemyRam:
				unit.gameObject.AddComponent<RamBehavior>();
				clip = "pushAnim";
				break;
			case Unit.UnitType.enemyBomb:
				unit.canThrowBomb = true;
				unit.gameObject.AddComponent<ThrowBombBehavior>();
				clip = "bombAnim";
				break;
			case Unit.UnitType.enemyFlying:
				unit.isFlying = true;
				unit.canFly = true;
				unit.gameObject.AddComponent<TeleportBehavior>();
				clip = "flyingAnim";
				break;
		}
		unit.SWF = PoolManager.Pools["Pool"].Spawn(clip).GetComponent<GAF.Core.GAFMovieClip>();
		unit.SWF.transform.parent = unit.transform;
		unit.SWF.transform.localPosition = Vector3.zero;
		unit.SWF.transform.localScale = Vector3.one;
		unit.animationController = unit.gameObject.AddComponent<AnimationController>();
		StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, Random.Range(0, 20)));

		unit.transform.parent = GC.unitAnchor;
		unit.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset, 0);
		GC.grid[x, y].unit = unit;
		unit.ID = GC.GetID();
		unit.x = x;
		unit.y = y;
		unit.canThink = true;
		unit.MoveTolayer(x, y);
		unit.name = "" + unit.unitType + " / " + unit.ID;
		GC.units.Add(unit);
	}
}
