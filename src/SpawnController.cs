using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using Holoville.HOTween;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpawnController : MonoBehaviour
{				
	public GameController GC;
	public Tile exit;

	public void Spawn()
	{
		SpawnPlayer();
	}

	void SpawnPlayer()
	{
		List<Tile> possibleSpawnTiles = new List<Tile>();
		
		//Gather list of possible spawn tiles
		for(int y = 0; y < GC.gridHeight; y++)
		{
			for(int x = 0; x < GC.gridWidth; x++)
			{
				if(GC.grid[x, y].type == Tile.Type.floor)
				{
					possibleSpawnTiles.Add(GC.grid[x, y]);
				}
			}
		}
		
		//Spawn Player
		Unit unit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
		Player player = unit.gameObject.AddComponent<Player>();
        unit.moveUnit = unit.gameObject.AddComponent<MoveUnit>();
        unit.moveUnit.unit = unit;
        unit.stunUnit = unit.gameObject.AddComponent<StunUnit>();
        unit.pushUnit = unit.gameObject.AddComponent<PushUnit>();
        unit.hookUnit = unit.gameObject.AddComponent<HookUnit>();
        unit.hookUnit.unit = unit;
		unit.unitType = Unit.UnitType.player;
		player.unit = unit;
        player.unit.animationController = player.gameObject.AddComponent<AnimationController>();

		unit.sprite.SetSprite("player");
        unit.sprite.scale = new Vector3(1, 1, 1);
        unit.sprite.color = new Color32(255, 255, 255, 255);

        unit.SWF = PoolManager.Pools["Pool"].Spawn("player").GetComponent<GAF.Core.GAFMovieClip>();
        unit.SWF.transform.parent = unit.transform;
        unit.SWF.transform.localPosition = Vector3.zero;
        unit.SWF.transform.localScale = Vector3.one;

		// Always drawn from Unity's Random even in daily runs so the shared global random sequence
		// advances the same way in every mode; Random.Range with an int max excludes the max, and
		// an empty list makes the indexing throw.
		int randomIndex = Random.Range(0, possibleSpawnTiles.Count);
		// This pick is overwritten below, but it still consumes another Unity Random value.
		Tile spawnTile = possibleSpawnTiles[Random.Range(0, possibleSpawnTiles.Count)];

		//Use Seeded Rand to Spawn Player
		if(ObscuredPrefs.GetString("gameMode") == "daily")
        {
        	// Daily runs take the index from the seeded generator so the same seed gives the same
        	// player tile; this call must stay in this order relative to the other seededRand
        	// calls or every later daily result shifts.
        	randomIndex = GC.seededRand.Next(0, possibleSpawnTiles.Count);
		}		

		spawnTile = possibleSpawnTiles[randomIndex];

		if(ObscuredPrefs.GetString("gameMode") == "tutorial")
        {
        	// The tutorial ignores the random pick and uses a fixed tile, which is assumed to be
        	// floor.
        	spawnTile = GC.grid[1, 1];
		}

		int xPos = spawnTile.x;
		int yPos = spawnTile.y;
		player.transform.parent = GC.unitAnchor;
		// The extra 3000 on y places the player well above its tile rather than on it; nothing
		// here moves it down to the tile.
		player.transform.localPosition = new Vector3(GC.gridXPos[xPos], GC.gridYPos[yPos] + GC.unitTileOffset + 3000, 0);
		GC.grid[xPos, yPos].unit = unit;
		unit.ID = GC.GetID();
		unit.x = xPos;
		unit.y = yPos;
		unit.name = "Player / " + unit.ID;

		GC.player = unit;
        unit.hasShield = true;

		foreach(Renderer renderer in unit.SWF.GetComponentsInChildren<Renderer>())
		{
			// Two above the tile's order so the player's animation draws over its own tile.
			renderer.sortingOrder = GC.grid[unit.x, unit.y].sprite.SortingOrder + 2;
		}
		GC.units.Add(unit);

		//Set up Enemy Spawns
		SpawnEnemies();
	}
	
	public void SpawnEnemies()
	{		
		List<Tile> possibleSpawnTiles = new List<Tile>();

		for(int y = 0; y < GC.gridHeight; y++)
		{
			for(int x = 0; x < GC.gridWidth; x++)
			{
				if(GC.grid[x, y].type == Tile.Type.floor && GC.grid[x, y].unit == null)
				{
					// The distance is measured in local units between this tile and the player's
					// tile, so enemies never start within 250 units of the player, whom SpawnPlayer
					// leaves raised above its tile.
					if(Vector2.Distance(new Vector2(GC.grid[x, y].transform.localPosition.x, GC.grid[x, y].transform.localPosition.y), new Vector2(GC.grid[GC.player.x, GC.player.y].transform.localPosition.x, GC.grid[GC.player.x, GC.player.y].transform.localPosition.y)) > 250f)
					{
						possibleSpawnTiles.Add(GC.grid[x, y]);
					}	
				}
			}
		}

		//Get tiles along player x and y axis
		List<Tile> tilesAlongPath = new List<Tile>();
		int xChange = 1;
		int yChange = 0;
		bool foundWall = false;
		// Walks outward in the four straight directions from the player until a wall or the grid
		// edge; every free tile seen this way is dropped, so no enemy starts in a straight
		// unblocked line with the player.
		for(int i = 0; i < 4; i++)
		{
			foundWall = false;
			switch(i)
			{
				case 0:
					xChange = 1;
					yChange = 0;
				break;

				case 1:
					xChange = -1;
					yChange = 0;
				break;

				case 2:
					xChange = 0;
					yChange = 1;
				break;

				case 3:
					xChange = 0;
					yChange = -1;
				break;
			}

			// The loop stops only on a wall or the edge, so on an open row or column every tile to
			// the border is collected.
			while(GC.player.x + xChange < GC.gridWidth
				&& GC.player.x + xChange >= 0
				&& GC.player.y + yChange < GC.gridHeight
				&& GC.player.y + yChange >= 0
				&& foundWall == false)
			{
				Tile tile = GC.grid[GC.player.x + xChange, GC.player.y + yChange];
				if(tile.type != Tile.Type.wall)
				{
					if(possibleSpawnTiles.Contains(tile))
					{
						tilesAlongPath.Add(tile);
					}
				}
				else
				{
					foundWall = true;
				}

				switch(i)
				{
					case 0:
						xChange++;
					break;

					case 1:
						xChange--;
					break;

					case 2:
						yChange++;
					break;

					case 3:
						yChange--;
					break;
				}
			}
		}

		//Remove tiles along path
		foreach(Tile tile in tilesAlongPath)
		{
			possibleSpawnTiles.Remove(tile);
		}

		//How many enemies max to spawn
		int maxEnemies = GameController.Instance.depth + 3;
		
		//Enemy types to spawn
		List<Unit.UnitType> enemyTypesToSpawn = new List<Unit.UnitType>(new Unit.UnitType[] 
		{
			Unit.UnitType.enemyMelee,
			Unit.UnitType.enemyArcher,
			Unit.UnitType.enemyBomb,
			Unit.UnitType.enemyRam,
			Unit.UnitType.enemyHook,
			Unit.UnitType.enemyFlying,
			Unit.UnitType.enemyBlocker,
		}
		);

		//Index of the next enemy type, cycled per spawned enemy
		int enemyTypeIndex = 0;

		//If tutorial, use fixed enemy types and spawn tiles
		if(ObscuredPrefs.GetString("gameMode") == "tutorial")
		{
			// With maxEnemies set to 0 the loop below runs no times, so the tutorial list and
			// tiles set here are not used to place enemies.
			maxEnemies = 0;
			enemyTypesToSpawn = new List<Unit.UnitType>(new Unit.UnitType[] 
			{
				Unit.UnitType.enemyMelee,
				Unit.UnitType.enemyArcher,
				Unit.UnitType.enemyRam,
				Unit.UnitType.enemyBomb,
				Unit.UnitType.enemyFlying,
			}
			);

			possibleSpawnTiles = new List<Tile>(new Tile[] 
			{
					GC.grid[4, 4],
					GC.grid[8, 4],
					GC.grid[1, 6],
					GC.grid[3, 8],
					GC.grid[6, 8],
			}
			);
		}

    	for(int i = 0; i < maxEnemies; i++)
		{
			if(possibleSpawnTiles.Count > 0)
			{
				Unit unit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
				// Non-daily, non-tutorial runs cycle through the types in list order: with 7
				// types, the 8th enemy is melee again.
				unit.unitType = enemyTypesToSpawn[enemyTypeIndex];
				enemyTypeIndex++;
				if(enemyTypeIndex > enemyTypesToSpawn.Count - 1)
					enemyTypeIndex = 0;

				if(ObscuredPrefs.GetString("gameMode") == "daily")
				{
					// Daily runs replace the cycled type with the mimic, whose abilities come from
					// the seeded generator below.
					unit.unitType = Unit.UnitType.enemyMimic;
				}
				else if(ObscuredPrefs.GetString("gameMode") == "tutorial")
				{
					// Indexing by i assumes no more enemies than listed types; a sixth tutorial
					// enemy would throw.
					unit.unitType = enemyTypesToSpawn[i];
				}

				unit.moveUnit = unit.gameObject.AddComponent<MoveUnit>();
				unit.moveUnit.unit = unit;
				unit.stunUnit = unit.gameObject.AddComponent<StunUnit>();
				unit.pushUnit = unit.gameObject.AddComponent<PushUnit>();
				unit.hookUnit = unit.gameObject.AddComponent<HookUnit>();
				unit.hookUnit.unit = unit;
				unit.isEnemy = true;
				unit.gameObject.AddComponent<AI>();

				// The sprite is set from the type before the switch; a single-ability mimic
				// changes type, and its sprite is set again below.
				unit.sprite.SetSprite(unit.unitType.ToString());
                unit.sprite.scale = new Vector3(1, 1, 1);
                unit.sprite.color = new Color32(255, 255, 255, 255);
            	unit.transform.localScale = Vector3.one;

				switch(unit.unitType)
				{
					case Unit.UnitType.enemyMelee:
						unit.unitType = Unit.UnitType.enemyMelee;
						unit.gameObject.AddComponent<StabBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyArcher:
						unit.unitType = Unit.UnitType.enemyArcher;
						unit.gameObject.AddComponent<ShootBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyRam:
						unit.unitType = Unit.UnitType.enemyRam;
						unit.gameObject.AddComponent<RamBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyBomb:
						unit.unitType = Unit.UnitType.enemyBomb;
						unit.canThrowBomb = true;
						unit.gameObject.AddComponent<ThrowBombBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyFlying:
						unit.unitType = Unit.UnitType.enemyFlying;
						unit.isFlying = true;
						unit.canFly = true;
						unit.gameObject.AddComponent<TeleportBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyHook:
						unit.unitType = Unit.UnitType.enemyHook;
						unit.gameObject.AddComponent<HookBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyBlocker:
						unit.unitType = Unit.UnitType.enemyBlocker;
						unit.canBlock = true;
						unit.gameObject.AddComponent<StabBehavior>();
						unit.SWF = PoolManager.Pools["Pool"].Spawn("blockerAnim").GetComponent<GAF.Core.GAFMovieClip>();
					break;
					case Unit.UnitType.enemyMimic:
						unit.unitType = Unit.UnitType.enemyMimic;
						unit.abilityTypes.Clear();
						// Next's upper bound is exclusive, so this yields 1 or 2.
						int numAbilities = GC.seededRand.Next(1, 3); //1 or 2 abilities

						// A one-ability mimic is turned into the plain enemy of that ability,
						// including its unit type and animation, so it leaves the mimic path
						// below.
						if(numAbilities == 1)
						{
							Unit.AbilityType nextAbility = Unit.AbilityType.meele;

							List<Unit.AbilityType> possibleAbilities = new List<Unit.AbilityType>(new Unit.AbilityType[] 
							{
								Unit.AbilityType.meele,
								Unit.AbilityType.ranged,
								Unit.AbilityType.push,
								Unit.AbilityType.hook,
								Unit.AbilityType.bomb,
								Unit.AbilityType.teleport,
							}
							);

							int abilityIndex = GC.seededRand.Next(0, possibleAbilities.Count);
							nextAbility = possibleAbilities[abilityIndex];

							switch(nextAbility)
							{
								case Unit.AbilityType.meele:
									unit.unitType = Unit.UnitType.enemyMelee;
									unit.gameObject.AddComponent<StabBehavior>();
									unit.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAF.Core.GAFMovieClip>();
								break;
								case Unit.AbilityType.ranged:
									unit.unitType = Unit.UnitType.enemyArcher;
									unit.gameObject.AddComponent<ShootBehavior>();
									unit.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAF.Core.GAFMovieClip>();
								break;
								case Unit.AbilityType.push:
									unit.unitType = Unit.UnitType.enemyRam;
									unit.gameObject.AddComponent<RamBehavior>();
									unit.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAF.Core.GAFMovieClip>();
								break;
								case Unit.AbilityType.hook:
									unit.unitType = Unit.UnitType.enemyHook;
									unit.gameObject.AddComponent<HookBehavior>();
									unit.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAF.Core.GAFMovieClip>();
								break;
								case Unit.AbilityType.teleport:
									unit.unitType = Unit.UnitType.enemyFlying;
									unit.isFlying = true;
									unit.canFly = true;
									unit.gameObject.AddComponent<TeleportBehavior>();
									unit.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAF.Core.GAFMovieClip>();
								break;
								case Unit.AbilityType.bomb:
									unit.unitType = Unit.UnitType.enemyBomb;
									unit.canThrowBomb = true;
									unit.gameObject.AddComponent<ThrowBombBehavior>();
									unit.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAF.Core.GAFMovieClip>();
								break;
							}

							unit.SWF.transform.parent = unit.transform;
							unit.SWF.transform.localPosition = Vector3.zero;
							unit.SWF.transform.localScale = Vector3.one;

                        	unit.sprite.SetSprite(unit.unitType.ToString());

							// The list is local and discarded, so this removal has no later
							// effect.
							possibleAbilities.RemoveAt(abilityIndex);
						}
						else
						{
							// Shield is offered only to two-ability mimics; it adds no behaviour
							// component, only blocking.
							List<Unit.AbilityType> possibleAbilities = new List<Unit.AbilityType>(new Unit.AbilityType[] 
							{
								Unit.AbilityType.meele,
								Unit.AbilityType.ranged,
								Unit.AbilityType.push,
								Unit.AbilityType.hook,
								Unit.AbilityType.bomb,
								Unit.AbilityType.teleport,
								Unit.AbilityType.shield							
							}
							);

							for(int abilityCount = 0; abilityCount < numAbilities; abilityCount++)
							{
								Unit.AbilityType nextAbility = Unit.AbilityType.meele;
								int abilityIndex = GC.seededRand.Next(0, possibleAbilities.Count);
								nextAbility = possibleAbilities[abilityIndex];

								switch(nextAbility)
								{
									case Unit.AbilityType.meele:
										unit.gameObject.AddComponent<StabBehavior>();
									break;
									case Unit.AbilityType.ranged:
										unit.gameObject.AddComponent<ShootBehavior>();
									break;
									case Unit.AbilityType.push:
										unit.gameObject.AddComponent<RamBehavior>();
									break;
									case Unit.AbilityType.hook:
										unit.gameObject.AddComponent<HookBehavior>();
									break;
									case Unit.AbilityType.teleport:
										unit.gameObject.AddComponent<TeleportBehavior>();
									break;
									case Unit.AbilityType.bomb:
										unit.gameObject.AddComponent<ThrowBombBehavior>();
										unit.canThrowBomb = true;
									break;
									case Unit.AbilityType.shield:
										unit.canBlock = true;
									break;
								}

								unit.abilityTypes.Add(possibleAbilities[abilityIndex]);					
								// Removing the pick means the two abilities always differ.
								possibleAbilities.RemoveAt(abilityIndex);
							}
						}

						// Still true only for two-ability mimics, since the one-ability branch
						// reassigned the type.
						if(unit.unitType == Unit.UnitType.enemyMimic)
						{
							// 0 to 100 inclusive is 101 values, so values under 25 give flight
							// slightly under one time in four.
							int flyingRoll = GC.seededRand.Next(0, 101); // 0 - 100

							if(flyingRoll < 25) //25% chance to have flying
							{
								unit.canFly = true;
								unit.isFlying = true;
							}


							unit.SWF = PoolManager.Pools["Pool"].Spawn("mimicAnimation").GetComponent<GAF.Core.GAFMovieClip>();
							unit.SWF.transform.parent = unit.transform;
							unit.SWF.transform.localPosition = Vector3.zero;
							unit.SWF.transform.localScale = Vector3.one;
						}
					break;
				}

				// Repeated for all types because only some branches parent the animation
				// themselves.
				unit.SWF.transform.parent = unit.transform;
				unit.SWF.transform.localPosition = Vector3.zero;
				unit.SWF.transform.localScale = Vector3.one;

				unit.animationController = unit.gameObject.AddComponent<AnimationController>();

				if(unit.unitType == Unit.UnitType.enemyMimic)
				{
					unit.animationController.SetupMimicAbility();

					// Shield has no animation of its own, so it is not shown as the mimic's next
					// ability.
					if(unit.GetComponent<AI>().nextAbilityType != Unit.AbilityType.shield)
						unit.animationController.UpdateMimicAbility(unit.GetComponent<AI>().nextAbilityType);
				}

				// A random delay of up to 20 keeps the enemies' idle animations out of step.
				StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, UnityEngine.Random.Range(0, 20)));

				// As with the player, Unity's Random is always consumed, and daily mode replaces
				// the index with the seeded pick.
				int randomIndex = UnityEngine.Random.Range(0, possibleSpawnTiles.Count);
				int xSpawn = 0;
				int ySpawn = 0;

				//Use Seeded Rand to Spawn Enemy
				if(ObscuredPrefs.GetString("gameMode") == "daily")
				{
					randomIndex = GC.seededRand.Next(0, possibleSpawnTiles.Count);
				}		

				if(ObscuredPrefs.GetString("gameMode") == "tutorial")
				{
					// Tutorial spawns take the fixed tiles in order by i.
					xSpawn = possibleSpawnTiles[i].x;
					ySpawn = possibleSpawnTiles[i].y;
				}
				else
				{
					xSpawn = possibleSpawnTiles[randomIndex].x;
					ySpawn = possibleSpawnTiles[randomIndex].y;
				}

				unit.transform.parent = GC.unitAnchor;
				unit.transform.localPosition = new Vector3(GC.gridXPos[xSpawn], GC.gridYPos[ySpawn] + GC.unitTileOffset, 0);
				GC.grid[xSpawn, ySpawn].unit = unit;
				unit.ID = GC.GetID();
				unit.x = xSpawn;
				unit.y = ySpawn;
				unit.canThink = true;
				unit.sprite.SortingOrder = GC.grid[xSpawn, ySpawn].sprite.SortingOrder + 2;

                if (unit.SWF)
                {
                    foreach (Renderer renderer in unit.SWF.GetComponentsInChildren<Renderer>())
                    {
                        renderer.sortingOrder = GC.grid[xSpawn, ySpawn].sprite.SortingOrder + 2;
                    }
                }
				unit.name = "" + unit.unitType + " / " + unit.ID;

				GC.units.Add(unit);

				//Remove Spawn Tile from possible tiles
				if(ObscuredPrefs.GetString("gameMode") != "tutorial")
				{
					// Removing the used tile keeps two enemies off one tile; the tutorial keeps
					// its fixed list so index i stays valid.
					possibleSpawnTiles.RemoveAt(randomIndex);
				}
			}
		}

		//SpawnExit
		StartCoroutine(GC.levelController.CoSpawnExit());
	}
}
