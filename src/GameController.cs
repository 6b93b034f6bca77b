using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GAF.Core;
using PathologicalGames;
using DG.Tweening;
using Holoville.HOTween;
using SharpNeatLib.Maths;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.ObscuredTypes;


public class GameController : MonoBehaviour {

	//Array / Grid variables.
	public int gridWidth = 10;
	public int gridHeight = 10;
	public Tile[,] grid;
	public int[] gridXPos;
	public int[] gridYPos;

	//Underlying variables.
	public bool canTap;
	public bool isPlayerTurn;
	public bool gameEnd;
	public List<Tile> extraWalls = new List<Tile>();
	public int ID = 1;
	public bool isPause;

	//Controller variables.
	public LevelController levelController;
	public LayerManager layerManager;
	public InteractionController interactionController;
	public UIController uiController;
	public TutorialController tutorialController;
	public MovePreviewController movePreviewController;
	public GameStateCreator gameStateCreator;
	public GifRecorderController gifRecorderController;

	//Unit Variables
	public List<Unit> units = new List<Unit>();
	public List<Unit> bombsAdded = new List<Unit>();
	public int unitTileOffset = 70;

	//Anchors.
	public Transform gameAnchor;
	public Transform tileAnchor;
	public Transform unitAnchor;

	//Important game variables.
	public Unit player;
	public tk2dSprite playerDead;
	public int playerHealth = 3;
	public int depth;
	public int maxDepth;
	private Unit.DeathType playerDeathType;
	public ActiveAction activeAction;
	public FastRandom seededRand;
	public int chainedKills;
	public int killChain;
	public int maxChainedKill;
	public bool canLeapStun = true;
	private bool canShake = true;
	public int stunCounter;

	//Prefabs.
	public GameObject resultMenuPrefab;

	//Game items.
	public GameObject chest;

	//For saving retry state.
	[HideInInspector]
	public string retryJson = "empty";

	//Overlay object.
	public OverlayController overlayController;
	public tk2dTextMesh loadText;
	public GameObject overlayPrefab;
	public tk2dSlicedSprite loadOverlay;
	public bool hasRetried;
	public GameObject retryMenuPrefab;

	public static GameController Instance{ get; private set; }

	//Generates unique id's for tiles/units.
	public int GetID()
	{
		int idToReturn = ID;
		ID++;
		return idToReturn;
	}

	//Shake the arena, when units die or get pushed.
	public void Shake (float magnitude, float duration)
	{
		StartCoroutine (CoShake (magnitude, duration));
	}
	public IEnumerator CoShake (float magnitude, float duration)
	{
		// While a shake is running, new shake requests are dropped.
		if (canShake) {
			canShake = false;
			//Give reference, so camera can shake without moving.
			GameObject anker = gameAnchor.gameObject;
			//Store values.
			float elapsed = 0.0f;
			Vector3 originalCamPos = anker.transform.localPosition;

			// damper stays at 1 for the first 75% of the shake, then drops in a straight line to
			// 0. Example: at 87.5% it is 0.5.
			while (elapsed < duration) {
	
				elapsed += Time.deltaTime;          
				
				float percentComplete = elapsed / duration;         
				float damper = 1.0f - Mathf.Clamp (4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
	
				// map value to [-1, 1]
				float x = UnityEngine.Random.value * 2.0f - 1.0f;
				float y = UnityEngine.Random.value * 2.0f - 1.0f;
				x *= magnitude * damper;
				y *= magnitude * damper;
	
				anker.transform.localPosition = new Vector3 (originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);
	
				yield return null;
			}
			// Resets to zero, not to the stored position, so gameAnchor has to rest at the local
			// origin.
			anker.transform.localPosition = Vector3.zero;
			canShake = true;
		}
	}

	//Drown animations for Enemy.
	public IEnumerator CoDisplayDrownAnimation(Unit unitToKill)
	{
		GAFMovieClip drown = PoolManager.Pools["Pool"].Spawn ("drown").GetComponent<GAFMovieClip>();
		drown.transform.parent = unitAnchor.transform;
		drown.transform.localPosition = new Vector3(unitToKill.transform.localPosition.x, unitToKill.transform.localPosition.y - 30f, unitToKill.transform.localPosition.z);
		GAFMovieClip[] drownClips = drown.GetComponentsInChildren<GAFMovieClip>();
		for(int i = 0; i < drownClips.Length; i++)
		{
			GAFMovieClip child = drownClips[i];
			if(child.name == "arm_clip"){
				switch(unitToKill.unitType)
				{
					case Unit.UnitType.enemyMelee : child.setSequence ("meele", true); break;
					case Unit.UnitType.enemyArcher : child.setSequence ("ranged", true); break;
					case Unit.UnitType.enemyBomb : child.setSequence ("bomb", true); break;
					case Unit.UnitType.enemyRam : child.setSequence ("push", true); break;
					case Unit.UnitType.enemyHook : child.setSequence ("hook", true); break;
					case Unit.UnitType.enemyBlocker : child.setSequence ("blocker", true); break;
					case Unit.UnitType.enemyFlying : child.setSequence ("flying", true); break;
					case Unit.UnitType.enemyMimic : child.setSequence ("mimic", true); break;
					case Unit.UnitType.player : child.setSequence ("player", true); break;
				}
			}
		}
		Renderer[] drownRenderers = drown.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < drownRenderers.Length; i++)
		{
			Renderer child = drownRenderers[i];
			child.sortingOrder = unitToKill.sprite.SortingOrder + 1;
		}
		drown.gotoAndStop (1);
		yield return new WaitForSeconds (1f);
		drown.gotoAndPlay (1);
		yield return new WaitForSeconds (2f);
		PoolManager.Pools["Pool"].Despawn (drown.transform, PoolManager.Pools["Pool"].transform);
	}

	//Kill a unit.
	public IEnumerator CoKillUnit (Unit unitToKill, Unit.DeathType deathType = default(Unit.DeathType))
	{
		
		//Play sounds.
		if(deathType == Unit.DeathType.lava){
			AudioController.Play ("lavaImpact");
		}
		if(deathType == Unit.DeathType.spike){
			AudioController.Play ("playerHit");
		}

		//Wait, until falling has finished.
		if(deathType == Unit.DeathType.lava){
			yield return new WaitForSeconds (0.2f);
		}

		//Shake camera.
		Shake (10f, 0.1f);

		//Spawn a blood- or bomb-particle.
		SortingLayerExposed bloodP = null;
		// The particle is picked before bloodP is used, so every path sets bloodP.
		if(unitToKill.unitType != Unit.UnitType.bomb){
			bloodP = PoolManager.Pools["Pool"].Spawn ("bloodParticle").GetComponent<SortingLayerExposed>();

			//Display animation.
			if(deathType == Unit.DeathType.lava && unitToKill.unitType != Unit.UnitType.shield){
				StartCoroutine (CoDisplayDrownAnimation (unitToKill));
			}

		} else {
			bloodP = PoolManager.Pools["Pool"].Spawn ("bombParticle").GetComponent<SortingLayerExposed>();
		}
		bloodP.transform.parent = unitAnchor.transform;
		bloodP.transform.localPosition = unitToKill.transform.localPosition;
		bloodP.order = layerManager.GetNextHighestSortingLayer () + 25;
		bloodP.UpdateOrder (0);

		if(unitToKill == player){
			//Delete state on death
			SaveStateManager.Instance.DeleteGameState();

			unitToKill.isDead = true;
			unitToKill.isBusy = false;
			playerDeathType = deathType;

			//Hide all child elements. We use a special death animation for it.
			GAFMovieClip[] children = player.SWF.GetComponentsInChildren<GAFMovieClip> ();
			foreach(GAFMovieClip clip in children){
				clip.setColorAndOffset(new Color(1f, 1f, 1f, 0f), Vector4.zero);
			}

			//For 'falling'-animation.
			if(deathType != Unit.DeathType.lava  && deathType != Unit.DeathType.spike){
				playerDead = PoolManager.Pools["Pool"].Spawn ("playerDead").GetComponent<tk2dSprite>();
				playerDead.transform.parent = unitAnchor.transform;
				playerDead.transform.localPosition = player.transform.localPosition;
				playerDead.SortingOrder = layerManager.GetNextHighestSortingLayer() + 1;
				if(unitToKill.turnDir == "left"){
					playerDead.FlipX = true;
				} else {
					playerDead.FlipX = false;
				}
			}

		} else {
			//For bombs, so we can allow enemy to throw bombs again.
			if(unitToKill.unitType == Unit.UnitType.bomb){
				// A bomb keeps a link to the enemy that threw it; that enemy can only throw again
				// once its bomb is gone.
				unitToKill.GetComponent<Bomb>().thrownByUnit.canThrowBomb = true;
			}

			//For chain meter.
			if (unitToKill.isEnemy){
				AddChainMeter (true, unitToKill.transform.position);
			}

			//Achievements.
			if(unitToKill.unitType == Unit.UnitType.enemyRam && !isPlayerTurn){
				// Counts only when a ram dies on the enemy turn.
				HighscoreAchievementManager.Instance.ReportAchievement (HighscoreAchievementManager.AchievementType.lure);
			}

			//Update UI
			uiController.UpdateUI ();

			unitToKill.isDead = true;
			unitToKill.isBusy = false;
			// The cell is cleared before despawn so that later grid lookups never find a pooled
			// unit.
			grid[unitToKill.x, unitToKill.y].unit = null;
			PoolManager.Pools["Pool"].Despawn (unitToKill.transform, PoolManager.Pools["Pool"].transform);

			//Tutorial step.
			if(ObscuredPrefs.GetString ("gameMode") == "tutorial" && tutorialController.tutorialStep == 25){
				tutorialController.tutorialStep++;
				tutorialController.StartCoroutine (tutorialController.CoNextTutorialStep ());
			}
		}
		yield return null;
	}

	//Updates unit list.
	private void UpdateUnitList ()
	{
		List<Unit> unitsToKeep = new List<Unit> ();
		foreach(Unit unit in units){
			// The player is removed here and added again, so there is exactly one player entry and
			// it always sits after the survivors.
			if(!unit.isDead && unit != player){
				unitsToKeep.Add (unit);
			}
		}
		units.Clear ();
		// Newly thrown bombs join only here, so they do not act in the same turn they were thrown.
		units = new List<Unit> (unitsToKeep);
		units.Add (player);

		//Add new units to list.
		foreach(Unit unit in bombsAdded){
			units.Add (unit);
		}
		bombsAdded.Clear ();
	}

	//Move unit to a new tile.
	public IEnumerator CoMoveTo (Unit unitToMove, int x, int y)
	{
		//Crack tile.
		if(grid[unitToMove.x, unitToMove.y].isCracked && !unitToMove.isFlying){
			grid[unitToMove.x, unitToMove.y].Crack();
		}

		//Animate movement.
		unitToMove.transform.DOLocalMove (new Vector3 (gridXPos[x], gridYPos[y] + unitTileOffset, 0), 0.2f).SetEase (Ease.InOutSine);
		
		//Sound
		if(unitToMove.isFlying){
			AudioController.Play ("flyingMove");
		} else {
			AudioController.Play ("step");
		}
		AudioController.Play ("debris");

		//Display move particle.
		Unit.MoveDir moveDir = Unit.MoveDir.down;
		if(!unitToMove.isFlying){
			if(unitToMove.x < x){
				moveDir = Unit.MoveDir.right;
			}
			if(unitToMove.x > x){
				moveDir = Unit.MoveDir.left;
			}
			// Vertical moves are checked last, so they win over horizontal ones; grid y grows
			// downwards (see gridYPos), so a lower y means moving up.
			if(unitToMove.y > y){
				moveDir = Unit.MoveDir.up;
			}
			if(unitToMove.y < y){
				moveDir = Unit.MoveDir.down;
			}
			SortingLayerExposed moveP = PoolManager.Pools["Pool"].Spawn ("moveParticle" + moveDir.ToString()).GetComponent<SortingLayerExposed>();
			moveP.transform.parent = unitAnchor;
			moveP.transform.localPosition = new Vector3(unitToMove.transform.localPosition.x, unitToMove.transform.localPosition.y - 70f, unitToMove.transform.localPosition.z);

			//Care about order if moving down, because it's behind the tile :)
			moveP.order = grid[unitToMove.x, unitToMove.y].sprite.SortingOrder + 2;
			if(moveDir == Unit.MoveDir.down){
				moveP.order = grid[unitToMove.x, unitToMove.y].sprite.SortingOrder + 6;
			}
			moveP.UpdateOrder (0);
		}

		//Apply facing direction.
		if(moveDir == Unit.MoveDir.left || moveDir == Unit.MoveDir.right){
			unitToMove.Turn (moveDir.ToString ());
		}

		//Moving down, have to wait for 'falling'-animation.
		if(unitToMove.y > y){
			yield return new WaitForSeconds (0.2f);
		}

		//Update sorting order.
		if(unitToMove.SWF)
		{
			Renderer[] children = unitToMove.SWF.GetComponentsInChildren<Renderer> ();
			for(int i = 0; i < children.Length; i++)
			{
				Renderer child = children[i];
				child.sortingOrder = grid[x, y].sprite.SortingOrder + 2;
			}
		}
		unitToMove.sprite.SortingOrder = grid[x, y].sprite.SortingOrder + 2;
	}

	//Floating text, which is displayed above the player.
	public void CreateFloater (string text, Vector3 pos)
	{
		Floater newFloater = PoolManager.Pools["Pool"].Spawn ("Floater").GetComponent<Floater>();
		newFloater.transform.parent = gameAnchor;
		newFloater.transform.position = pos;
		StartCoroutine (newFloater.CoDisplay (text));
	}

	//Updates chain meter.
	public void AddChainMeter (bool isEnemy, Vector3 position)
	{
		killChain++;

		//Display blood splash.
		if(killChain <= 3){
			BloodFloaterController newFloater = PoolManager.Pools["Pool"].Spawn ("bloodFloater").GetComponent<BloodFloaterController>();
			newFloater.transform.parent = gameAnchor;
			newFloater.transform.position = position;
			newFloater.Display ();
		}

		//Display point floating text.
		if(killChain > 3){
			killChain = 3;
			if(isEnemy){
				chainedKills++;

				//Floating text score.
				ChainScoreFloaterController newFloater = PoolManager.Pools["Pool"].Spawn ("ChainScoreFloater").GetComponent<ChainScoreFloaterController>();
				newFloater.transform.parent = gameAnchor;
				newFloater.transform.position = position;
				newFloater.Display (chainedKills.ToString ());

				//Achievements.
				if(chainedKills >= 10){
					HighscoreAchievementManager.Instance.ReportAchievement (HighscoreAchievementManager.AchievementType.killChain);
				}
			}

			//Update highest yet.
			if(maxChainedKill < chainedKills){
				maxChainedKill = chainedKills;
			}
		}

		uiController.UpdateUI ();
	}
	/// <summary>
	/// reset true clears the whole chain. false takes one step off killChain, and reaching 0 also
	/// clears chainedKills.
	/// </summary>
	public void RemoveChainMeter (bool reset)
	{
		//On ever damage (shield, water, lava, spawn-kill)
		if(reset){
			killChain = 0;
			chainedKills = 0;
		} else {
			//After any other kill, than player (shield, water, lava, spawn-kill)
			killChain--;
			if(killChain <= 0){
				killChain = 0;
				chainedKills = 0;
			}
		}

		uiController.UpdateUI ();
	}

	#region Unity functions

	//Reset static variable.
	void Awake () {
		// A second instance destroys its own object, but Instance still points at the new one
		// afterwards.
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
		}
		Instance = this;

		// Tile centres are 128 units apart, starting at 64. Only 10 values are given, so gridWidth
		// and gridHeight above 10 would index past the ends.
		gridXPos = new int[]{64, 192, 320, 448, 576, 704, 832, 960, 1088, 1216};
		gridYPos = new int[]{-64, -192, -320, -448, -576, -704, -832, -960, -1088, -1216};
	}
	void OnDestroy () {
		Instance = null;
	}

	//Make player retry on death.
	public void Retry ()
	{
		//Play game music and stop result music.
		AudioController.Play ("gameMusic");
		AudioController.Stop ("resultMusic");

		canTap = false;
		
		//Destroy all tiles.
		for(int yTile = 0; yTile < gridHeight; yTile++){
			for(int xTile = 0; xTile < gridWidth; xTile++){
				PoolManager.Pools["Pool"].Despawn (grid [xTile, yTile].transform, PoolManager.Pools["Pool"].transform);
				grid[xTile, yTile] = null;
			}
		}
		
		//Destroy all units.
		foreach(Unit unit in units){
			if(PoolManager.Pools["Pool"].IsSpawned(unit.transform)){
				PoolManager.Pools["Pool"].Despawn (unit.transform, PoolManager.Pools["Pool"].transform);
			}
		}
		units.Clear ();
		
		//Destroy all extra walls.
		foreach(Tile wall in extraWalls){
			PoolManager.Pools["Pool"].Despawn (wall.transform, PoolManager.Pools["Pool"].transform);
		}
		extraWalls.Clear ();
		
		//Destroy chest, if not already taken.
		if(chest){
			PoolManager.Pools["Pool"].Despawn (chest.transform, PoolManager.Pools["Pool"].transform);
		}
		chest = null;
		
		//Destroy player if 'falling'-animation has been used.
		if(playerDead){
			PoolManager.Pools["Pool"].Despawn (playerDead.transform, PoolManager.Pools["Pool"].transform);
		}
		playerDead = null;
		
		//Reset values and variables.
		isPlayerTurn = false;
		player = null;
		canLeapStun = true;
		stunCounter = 0;
		gameEnd = false;
		uiController.ToggleDashButton (false);
		activeAction = ActiveAction.idle;
		uiController.ToggleActiveButton ();
		uiController.UpdateButtonUI ();

		//Reset all sorting layers on tiles and units.
		layerManager.ResetSortingLayers ();

		UIUtility.ToggleButtons (true);
		
		//Recreate the state.
		gameStateCreator.CreateGameState (retryJson);
	}

	//Set-up.
	void Start ()
	{
		//Send info about what level the player got to to GameAnalytics.
		DateTime dateTime;
		string combinedString;
		switch (ObscuredPrefs.GetString ("gameMode")) {
		case "normal":
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Start:Normal");
			break;
		case "expert":
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Start:Expert");
			break;
		case "daily":
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Start:Daily");
			break;
		}

		AudioController.Play ("desertAmbient");
		AudioController.Play ("gameMusic");
		AudioController.Stop ("menuMusic");

		grid = new Tile[gridWidth, gridHeight];
		isPlayerTurn = false;
		activeAction = ActiveAction.idle;

		//Check if saved state is created.
		if(ObscuredPrefs.GetString ("gameState") != "empty"){
			//Create state from file.
			gameStateCreator.CreateGameState ("empty");
		} else {
			//Setup values.
			depth = 1;
			maxDepth = 10;
			playerHealth = 3;

			//Check which game mode.
			if(ObscuredPrefs.GetString ("gameMode") == "expert"){
				playerHealth = 1;
				depth = 7;
				maxDepth = 17;
			}
			if(ObscuredPrefs.GetString ("gameMode") == "daily"){
				dateTime = Convert.ToDateTime(ObscuredPrefs.GetString ("fixedDailyTime"));
				// The daily seed is the two-digit day, two-digit month and year joined as text.
				// Example: 5 March 2024 gives "05032024". Every player gets the same seed on the same date.
				combinedString = dateTime.Day.ToString ("00") + dateTime.Month.ToString ("00") + dateTime.Year.ToString ();
				seededRand = new FastRandom (int.Parse (combinedString));
			}

			StartCoroutine (levelController.CoSetup ());
		}

		//Hide the black overlay, used for transition to game scene.
		StartCoroutine (overlayController.CoHideOverlay (99, new Color32(16, 10, 8, 255)));
	}

	//Restarts game on each completed level.
	public void Restart ()
	{
		//Send info about what level the player got to to GameAnalytics.
		switch (ObscuredPrefs.GetString ("gameMode")) {
		case "normal":
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Start:Normal");
			break;
		case "expert":
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Start:Expert");
			break;
		case "daily":
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Start:Daily");
			break;
		}

		//Re-setup values when game ended.
		if(ObscuredPrefs.GetString ("gameMode") == "expert"){
			depth = 7;
			playerHealth = 1;
			maxChainedKill = 0;
			chainedKills = 0;
			killChain = 0;

		} else if(ObscuredPrefs.GetString ("gameMode") == "normal"){
			depth = 1;
			playerHealth = 3;
			maxChainedKill = 0;
			chainedKills = 0;
			killChain = 0;
		}

		//Restart game.
		StartCoroutine (CoRestart ());
	}
	/// <summary>
	/// Clears the board and sets up the next level. retryJson is reset here, but not in Retry,
	/// which rebuilds from it.
	/// </summary>
	public IEnumerator CoRestart ()
	{
		canTap = false;
		
		//Destroy all tiles.
		for(int yTile = 0; yTile < gridHeight; yTile++){
			for(int xTile = 0; xTile < gridWidth; xTile++){
				PoolManager.Pools["Pool"].Despawn (grid [xTile, yTile].transform, PoolManager.Pools["Pool"].transform);
				grid[xTile, yTile] = null;
			}
		}
		
		//Destroy all units.
		foreach(Unit unit in units){
			if(PoolManager.Pools["Pool"].IsSpawned(unit.transform)){
				PoolManager.Pools["Pool"].Despawn (unit.transform, PoolManager.Pools["Pool"].transform);
			}
		}
		units.Clear ();
		
		//Destroy all extra walls.
		foreach(Tile wall in extraWalls){
			PoolManager.Pools["Pool"].Despawn (wall.transform, PoolManager.Pools["Pool"].transform);
		}
		extraWalls.Clear ();

		//Destroy chest, if not already taken.
		if(chest){
			PoolManager.Pools["Pool"].Despawn (chest.transform, PoolManager.Pools["Pool"].transform);
		}
		chest = null;
		
		//Destroy player if 'falling'-animation has been used.
		if(playerDead){
			PoolManager.Pools["Pool"].Despawn (playerDead.transform, PoolManager.Pools["Pool"].transform);
		}
		playerDead = null;
		
		//Reset values and variables.
		isPlayerTurn = false;
		player = null;
		canLeapStun = true;
		stunCounter = 0;
		gameEnd = false;
		retryJson = "empty";
		uiController.ToggleDashButton (false);
		activeAction = ActiveAction.idle;
		uiController.ToggleActiveButton ();
		uiController.UpdateButtonUI ();

		//Reset all sorting layers on tiles and units.
		layerManager.ResetSortingLayers ();
		
		//Re-setup scene.
		StartCoroutine (levelController.CoSetup ());
		yield return new WaitForSeconds (0.1f);

		//UI.
		uiController.UpdateUI ();
		UIUtility.ToggleButtons (true);

		//Hide loading screen, when set-up is finished.
		if (!ObscuredPrefs.GetBool ("isUnlocked")) {
			StartCoroutine (CoHideLoadingScreen ());
		}
	}


	//Prepare for enemy turns.
	private int GetAmountOfUnitsThatCanActThisTurn ()
	{
		int amountOfUnitsThatCanAct = 0;
		foreach(Unit unit in units){
			if(unit.canAct){
				amountOfUnitsThatCanAct += 1;
			}
		}
		return amountOfUnitsThatCanAct;
	}

	//Prepare for enemy turns.
	private int GetAmountOfUnitsThatCanAttackThisTurn ()
	{
		List<Unit> unitsThatCanAttack = new List<Unit> ();
		foreach(Unit unit in units){
			if(unit.isEnemy && !unit.isStunned && !unit.isDead && unit.canAct && unit.GetComponent<AI>().CheckIfUnitCanAttack (false)){
				unitsThatCanAttack.Add (unit);
			}
		}
	
		return unitsThatCanAttack.Count;
	}

	//Prepare for enemy turns.
	private int GetAmountOfUnitsThatCanMoveThisTurn ()
	{
		int amountOfUnitsThatCanMove = 0;
		foreach(Unit unit in units){
			if(unit.isEnemy && !unit.isStunned && !unit.isDead && unit.canAct){
				amountOfUnitsThatCanMove += 1;
			}
		}
		return amountOfUnitsThatCanMove;
	}

	//Turn system.
	public IEnumerator CoNextTurn()
	{
		canTap = false;
		UpdateUnitList ();
		// UpdateUnitList runs first so that units killed last turn are dropped, and bombs thrown
		// last turn join, before anyone acts.
		yield return new WaitForSeconds (0.25f);
		
		//Change turn state
		if(isPlayerTurn){
			isPlayerTurn = false;
		} else {
			isPlayerTurn = true;
		}

		//During tutorial, pause the turn system until the player has taken an action.
		if(ObscuredPrefs.GetString ("gameMode") == "tutorial"){
			// In the tutorial every turn is forced to be a player turn, except at steps 8 and 18,
			// where the enemies are allowed to act.
			if(tutorialController.tutorialStep != 8 && tutorialController.tutorialStep != 18){
				isPlayerTurn = true;
			}
		}
		
		//Player turn.
		if(isPlayerTurn)
		{
			//Check if player survived.
			if(!player.isDead)
			{
				//Normal turn.
				if(!player.isStunned){
					stunCounter = 0;

					//Save state, if it's not a daily challenge, where reloading is not allowed, or the tutorial.
					if(ObscuredPrefs.GetString ("gameMode") != "daily" && ObscuredPrefs.GetString ("gameMode") != "tutorial"){
						SaveStateManager.Instance.SaveGameState();

						//Save state before first turn, when retrying.
						if(retryJson == "empty"){
							retryJson = SaveStateManager.Instance.saveJson;
						}
					}

					//Start turn.
					movePreviewController.DisplayMovePreview();
					canTap = true;
					player.isBusy = true;
					// The player script clears isBusy when its action finishes; until then the
					// turn chain waits here frame by frame.
					while(player.isBusy){
						yield return null;
					}
					StartCoroutine(CoNextTurn());

				} else {
					//Stunned turn.
					gifRecorderController.StartRecord();
					stunCounter++;
					// From the third stunned turn in a row, every further stunned turn costs one
					// health. stunCounter only resets on a turn without stun.
					if(stunCounter >= 3){
						player.GetComponent <Player>().RemoveHealth (1, player);
					}

					StartCoroutine (player.stunUnit.CoToggleStun (player, false));
					StartCoroutine (CoNextTurn());
				}

			//Player died.
			} else {
				StartCoroutine (CoGameEnd(false));
			}

		//Enemy turn
		} else {

			//Waiting for everything to happen, like units buffing up for being attacked.
			canTap = false;
			if(!player.isDead)
			{
				//Make all actable units able to act again.
				foreach(Unit unit in units){
					// Only enemies and bombs get canAct back; the loops below clear it as each
					// unit acts, and that is how each one acts at most once per enemy turn.
					if(unit.isEnemy || unit.unitType == Unit.UnitType.bomb){
						unit.canAct = true;
					}
				}

				//Count down for all active, and non-stunned, bombs.
				bool bombTick = false;
				foreach(Unit unit in units){
					if(unit.unitType == Unit.UnitType.bomb && unit.canAct){
						unit.GetComponent<Bomb>().UpdateTimer ();
						bombTick = true;
					}

					// Waits on each unit in turn, so a bomb exploding in UpdateTimer finishes
					// before the next bomb ticks.
					while(unit.isBusy){
						yield return null;
					}
				}

				//If at least one bomb exploded, wait for it, before continuing.
				if(bombTick){
					yield return new WaitForSeconds (0.2f);
				}

				//Let all possible, all to do their action this turn.
				while(GetAmountOfUnitsThatCanActThisTurn() > 0 && !player.isDead)
				{

					//Attack player ASAP.
					while(GetAmountOfUnitsThatCanAttackThisTurn() > 0 && !player.isDead){
						if(!player.isDead){

							//Prepare for attack.
							List<Unit> unitsToAttack = new List<Unit>();
							foreach(Unit unit in units){
								// CheckIfUnitCanAttack is called with true here and with false in
								// the counting method; the list only holds units that pass the
								// true check.
								if(unit.isEnemy && !unit.isStunned && !unit.isDead && unit.canAct && unit.GetComponent<AI>().CheckIfUnitCanAttack (true)){
									unitsToAttack.Add (unit);
								}
							}
					
							//Do attack in order.
							bool unitAttacked = false;
							foreach(Unit enemyToAttack in unitsToAttack){
								// Only the first unit in the list that matches a branch attacks
								// this pass. A unit type with no branch below is skipped and keeps
								// canAct.
								if(!unitAttacked){

									//Enemy Mimic.
									if(enemyToAttack.unitType == Unit.UnitType.enemyMimic){
										Unit.AbilityType aType = enemyToAttack.GetComponent<AI>().nextAbilityType;

										//Stay.
										if(aType == Unit.AbilityType.none || aType == Unit.AbilityType.meele || aType == Unit.AbilityType.ranged){ //none can't happen for mimic.
											unitAttacked = true;
											enemyToAttack.canAct = false;
											enemyToAttack.GetComponent<AI>().Attack ();
											while(enemyToAttack.isBusy){
												yield return null;
											}
										
										//Push.
										} else if(aType == Unit.AbilityType.push){
											unitAttacked = true;
											enemyToAttack.canAct = false;
											enemyToAttack.GetComponent<AI>().Attack ();
											while(enemyToAttack.isBusy){
												yield return null;
											}
										
										//Pull.
										} else if(aType == Unit.AbilityType.hook){
											unitAttacked = true;
											enemyToAttack.canAct = false;
											enemyToAttack.GetComponent<AI>().Attack ();
											while(enemyToAttack.isBusy){
												yield return null;
											}

										//Teleport.
										} else if(aType == Unit.AbilityType.teleport){
											unitAttacked = true;
											enemyToAttack.canAct = false;
											enemyToAttack.GetComponent<AI>().Attack ();
											while(enemyToAttack.isBusy){
												yield return null;
											}
										
										//Bomb.
										} else if(aType == Unit.AbilityType.bomb){
											unitAttacked = true;
											enemyToAttack.canAct = false;
											enemyToAttack.GetComponent<AI>().Attack ();
											while(enemyToAttack.isBusy){
												yield return null;
											}
										}

									//Enemy Melee.
									} else if(enemyToAttack.unitType == Unit.UnitType.enemyMelee || enemyToAttack.unitType == Unit.UnitType.enemyBlocker || enemyToAttack.unitType == Unit.UnitType.enemyArcher){
										unitAttacked = true;
										enemyToAttack.canAct = false;
										enemyToAttack.GetComponent<AI>().Attack ();
										while(enemyToAttack.isBusy){
											yield return null;
										}
									
									//Enemy Ram.
									} else if(enemyToAttack.unitType == Unit.UnitType.enemyRam){
										unitAttacked = true;
										enemyToAttack.canAct = false;
										enemyToAttack.GetComponent<AI>().Attack ();
										while(enemyToAttack.isBusy){
											yield return null;
										}
									
									//Enemy Hook.
									} else if(enemyToAttack.unitType == Unit.UnitType.enemyHook){
										unitAttacked = true;
										enemyToAttack.canAct = false;
										enemyToAttack.GetComponent<AI>().Attack ();
										while(enemyToAttack.isBusy){
											yield return null;
										}
									
									//Enemy Flying.
									} else if(enemyToAttack.unitType == Unit.UnitType.enemyFlying){
										unitAttacked = true;
										enemyToAttack.canAct = false;
										enemyToAttack.GetComponent<AI>().Attack ();
										while(enemyToAttack.isBusy){
											yield return null;
										}
									
									//Enemy Bomb.
									} else if(enemyToAttack.unitType == Unit.UnitType.enemyBomb){
										unitAttacked = true;
										enemyToAttack.canAct = false;
										enemyToAttack.GetComponent<AI>().Attack ();
										while(enemyToAttack.isBusy){
											yield return null;
										}
									}
								}
							}
						
							yield return new WaitForSeconds (0.2f);
						}
					}

					//Move all units ASAP.
					while(GetAmountOfUnitsThatCanMoveThisTurn() > 0 && !player.isDead){
						if(!player.isDead){

							//Prepare for movement.
							List<Unit> unitsToMove = new List<Unit>();
							foreach(Unit unit in units){
								if(unit.isEnemy && !unit.isStunned && !unit.isDead && unit.canAct){
									unitsToMove.Add (unit);
								}
							}
							
							//Re-organize units by distance order to player.
							float distance = 99999f;
							List<Unit> unitsToMoveOrdered = new List<Unit>();
							foreach(Unit unitToMove in unitsToMove){
								float distanceToplayer = Vector2.Distance (new Vector2 (unitToMove.transform.localPosition.x, unitToMove.transform.localPosition.y), new Vector2 (player.transform.localPosition.x, player.transform.localPosition.y));
								if(distanceToplayer < distance){
									distance = distanceToplayer;
									unitsToMoveOrdered.Insert (0, unitToMove);
								} else {
									unitsToMoveOrdered.Add (unitToMove);
								}
							}
						
							//Move in order.
							bool unitMoved = false;
							foreach(Unit unitToMove in unitsToMoveOrdered){
								if(!unitMoved){
									unitMoved = true;
									unitToMove.canAct = false;
									unitToMove.GetComponent<AI>().Move ();
									while(unitToMove.isBusy){
										yield return null;
									}
								}
							}
						}
					}

					//Go through units and remove stun.
					foreach(Unit unit in units){
						// Stunned enemies that are still holding canAct use up their turn by
						// coming out of stun.
						if(unit.isEnemy && unit.isStunned && unit.canAct){
							unit.canAct = false;
							StartCoroutine (unit.stunUnit.CoToggleStun (unit, false));
						}
					}
				}

				//Find and update mimics.
				foreach(Unit unit in units){
					// Mimics pick their next ability after all enemies have acted, so that what
					// they show fits the next enemy turn.
					if(unit.unitType == Unit.UnitType.enemyMimic && !unit.isDead){
						unit.GetComponent<AI>().UpdateMimicAbilityType ();
					}
				}
				UpdateUnitList ();

				//Check for end of game.
				if(!player.isDead)
				{
					// Only the player is left in the list, so the level is cleared.
					if(units.Count == 1)
					{
						if(ObscuredPrefs.GetString ("gameMode") == "tutorial"){
							if(tutorialController.tutorialStep == 8){
								tutorialController.tutorialStep++;
								tutorialController.StartCoroutine (tutorialController.CoNextTutorialStep ());
							} else if(tutorialController.tutorialStep == 18){
								tutorialController.StartCoroutine (tutorialController.CoNextTutorialStep ());
							}
						} else {
							//Stop recording gif (not recording everytime).
							gifRecorderController.StopRecord(false);
							StartCoroutine (CoMovePlayerToExit());
						}
						
					} else {
						//Stop recording gif (not recording everytime).
						gifRecorderController.StopRecord(false);
						StartCoroutine(CoNextTurn());
					}
				} else {
					StartCoroutine (CoGameEnd(false));
				}
			} else {
				// The player died during the enemy turn. gameEnd stops a second CoGameEnd call.
				if(!gameEnd){
					StartCoroutine (CoGameEnd(false));
				}
			}
		}
	}

	//Move player to exit.
	public IEnumerator CoMovePlayerToExit()
	{
		yield return new WaitForSeconds (0.5f);

		//Reset action.
		activeAction = ActiveAction.idle;
		uiController.ToggleActiveButton ();

		//Reset animation to idle.
		StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.idle));

		//Not the last depth, open the exit.
		if(depth != maxDepth){
			//Open and show the exit.
			levelController.exit.sprite.SetSprite ("tileExitOpen");
			StartCoroutine (CoShake (10, 0.2f));
			SortingLayerExposed leapP = PoolManager.Pools["Pool"].Spawn ("leapParticle").GetComponent<SortingLayerExposed>();
			leapP.transform.parent = tileAnchor.transform;
			leapP.transform.localPosition = levelController.exit.transform.localPosition;
			leapP.order = layerManager.GetNextHighestSortingLayer () + 25;
			leapP.UpdateOrder (0);
			AudioController.Play ("exitOpen");

			//Show shadow if there is a wall to the left of the exit.
			if(levelController.exit.x - 1 >= 0){
				if(grid[levelController.exit.x - 1, levelController.exit.y].type == Tile.Type.wall){
					levelController.exit.sprite.SetSprite ("tileExitOpenShadow");
				}
			} else {
				levelController.exit.sprite.SetSprite ("tileExitOpenShadow");
			}

			yield return new WaitForSeconds (0.5f);
			
			//First part on going through the exit.
			StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.leap));
			yield return new WaitForSeconds (0.3f);
			StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.leapUp));
			AudioController.Play ("jumpSwoosh");
			yield return new WaitForSeconds (0.8f);
			player.transform.localPosition = new Vector3 (levelController.exit.transform.localPosition.x + 3f, levelController.exit.transform.localPosition.y + 17f, levelController.exit.transform.localPosition.z);

			//Set sorting order behind wall, while not visible.
			foreach(Renderer child in player.SWF.GetComponentsInChildren<Renderer>()){
				child.sortingOrder = levelController.exit.sprite.SortingOrder + 2;
			}
			
			//Second part on going through the exit.
			AudioController.Play ("jumpSwoosh");
			StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.exit));
			yield return new WaitForSeconds (0.6f);

		} else {
			//Last depth, don't open the exit, just fade in/out.
			yield return new WaitForSeconds (0.5f);
			
			//First part on going through the exit.
			StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.leap));
			yield return new WaitForSeconds (0.3f);
			StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.leapUp));
			AudioController.Play ("jumpSwoosh");
			yield return new WaitForSeconds (0.8f);
			player.transform.localPosition = new Vector3 (levelController.exit.transform.localPosition.x, levelController.exit.transform.localPosition.y, levelController.exit.transform.localPosition.z);

			//Set sorting order behind wall, while not visible.
			foreach(Renderer child in player.SWF.GetComponentsInChildren<Renderer>()){
				child.sortingOrder = levelController.exit.sprite.SortingOrder + 5;
			}
			
			//Second part on going through the exit.
			AudioController.Play ("jumpSwoosh");
			StartCoroutine (player.animationController.CoChangePlayerAnimation (AnimationController.PlayerAnimation.leapDown));
			yield return new WaitForSeconds (0.2f);
			SortingLayerExposed leapP = PoolManager.Pools["Pool"].Spawn ("leapParticle").GetComponent<SortingLayerExposed>();
			leapP.transform.parent = tileAnchor.transform;
			leapP.transform.localPosition = levelController.exit.transform.localPosition;
			leapP.order = layerManager.GetNextHighestSortingLayer () + 25;
			leapP.UpdateOrder (0);
			yield return new WaitForSeconds (0.6f);
		}

		//Game ended.
		StartCoroutine (CoGameEnd(true));
	}

	//End game.
	public IEnumerator CoGameEnd (bool win)
	{
		//Prevent game from ending twice.
		if(!gameEnd){
			gameEnd = true;

			UIUtility.ToggleButtons (false);

			//Win.
			if(win){
				yield return new WaitForSeconds (1f);
				if(depth == maxDepth){
					//Expert buildup is shorter, reset back depth.
					if(ObscuredPrefs.GetString ("gameMode") == "expert"){
						// Expert starts at depth 7, so taking off 6 shows it on the same scale as
						// normal mode, where depth starts at 1.
						depth -= 6;
					}

					//Display level won! 
					DisplayResultMenu (win);
				} else {

					//Completed tutorial, continue in normal mode.
					if(ObscuredPrefs.GetString ("gameMode") == "tutorial"){

						//Switch to normal mode.
						ObscuredPrefs.SetString ("gameMode", "normal");
						ObscuredPrefs.Save ();
						uiController.depthText.gameObject.SetActive (true);
						uiController.depthIcon.gameObject.SetActive (true);
						maxChainedKill = 0;
						chainedKills = 0;
						killChain = 0;
						
						//Restart game scene.
						StartCoroutine (CoRestart ());
					} else {
						
						depth++;
						if(ObscuredPrefs.GetBool ("isUnlocked")){
							//Next Depth.
							StartCoroutine (CoRestart ());
							
						} else {
							//Interstitial Ad.
							//(75% chance ad will be shown).
							if(UnityEngine.Random.Range (1, 101) < 75){
								StartCoroutine (CoShowLoadingScreen ());
								yield return new WaitForSeconds (0.4f);
								AdMediationManager.Instance.ShowInterstitial (AdMediationManager.InterstitialType.game);
							} else {
								StartCoroutine (CoRestart ());
							}
						}
					}
				}
				
			//Lose.
			} else {
				yield return new WaitForSeconds (1f);

				//Stop recording gif.
				gifRecorderController.StopRecord(true);

				//Expert buildup is shorter, reset back depth.
				if(ObscuredPrefs.GetString ("gameMode") == "expert"){
					depth -= 6;
				}

				//Daily death screen.
				if(ObscuredPrefs.GetString ("gameMode") == "daily"){
					//Display result screen! 
					DisplayResultMenu (win);
					
				} else {
					//Retry menu.
					if(!hasRetried){
						RetryMenuController retryMenu = Instantiate (retryMenuPrefab).GetComponent <RetryMenuController>();
						retryMenu.transform.parent = gameAnchor;
						retryMenu.transform.localPosition = new Vector3 (0, 2000f, -3); //Spawn outside screen.

					//DIsplay result screen.
					} else {
						DisplayResultMenu (win);

					}
				}
			}
		}
	}

	public void DisplayResultMenu (bool win)
	{
		//Send info about what level the player got to to GameAnalytics.
		switch (ObscuredPrefs.GetString ("gameMode")) {
		case "normal":
			if(win){
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:End:Normal:Win");
			} else {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:End:Normal:Lose");
			}
			break;
		case "expert":
			if(win){
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:End:Expert:Win");
			} else {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:End:Expert:Lose");
			}
			break;
		case "daily":
			if(win){
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:End:Daily:Win");
			} else {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:End:Daily:Lose");
			}
			break;
		}

		//Display result screen.
		ResultMenuController resultMenu = Instantiate (resultMenuPrefab).GetComponent <ResultMenuController>();
		resultMenu.transform.parent = gameAnchor;
		resultMenu.transform.localPosition = new Vector3 (0, 2000f, -3); //Spawn outside screen.
		resultMenu.Setup (win, depth, maxChainedKill, playerDeathType);
	}

	#endregion

	//Loading overlay.
	public IEnumerator CoShowLoadingScreen ()
	{
		//Display black overlay instantly, so the units won't wobble when cutting away initial level.
		loadOverlay = Instantiate(overlayPrefab).GetComponent <tk2dSlicedSprite>();
		loadOverlay.transform.position = Vector3.zero;
		// The overlay starts at alpha 0 and fades in over 0.3s; the 0.4s wait lets the fade finish
		// before the text shows.
		loadOverlay.color = new Color (loadOverlay.color.r, loadOverlay.color.g, loadOverlay.color.b, 0);
		loadOverlay.SortingOrder = 99;
		HOTween.To (loadOverlay, 0.3f, "color", new Color (loadOverlay.color.r, loadOverlay.color.g, loadOverlay.color.b, 1), false, EaseType.EaseInSine, 0f);
		yield return new WaitForSeconds (0.4f);

		//Display 'loading'.
		loadText.color = new Color (1, 1f, 1f, 0);
		loadText.SetText(LanguageManager.GetText ("game.loading"));
		HOTween.To (loadText, 0.3f, "color", new Color (1, 1, 1, 1), false, EaseType.EaseInSine, 0f);
	}
	public IEnumerator CoHideLoadingScreen ()
	{
		if(loadOverlay){
			// Running fades are stopped first so that a fade-in that has not finished cannot fight
			// the fade-out.
			HOTween.Kill (loadText);
			HOTween.Kill (loadOverlay);

			//Fade black overlay out, and fade 'loading' text out.
			HOTween.To (loadOverlay, 0.3f, "color", new Color (loadOverlay.color.r, loadOverlay.color.g, loadOverlay.color.b, 0), false, EaseType.EaseInSine, 0f);
			HOTween.To (loadText, 0.3f, "color", new Color (1, 1, 1, 0), false, EaseType.EaseInSine, 0f);
			yield return new WaitForSeconds (0.4f);
			Destroy (loadOverlay.gameObject);
		}
	}

	//Player action currently selected.
	public enum ActiveAction
	{
		idle,
		shield,
		hook,
		throwShield,
		dash,
		leap,
		enemyHook,
		enemyPush,
		enemyArrow
	}
}
