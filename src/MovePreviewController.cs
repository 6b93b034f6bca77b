/*
 * Marks and shows the board tiles that enemy units can hit on their next move. DisplayMovePreview
 * first undoes the last preview. Each unit then adds tiles to tilesHighlighted and sets their
 * isAffectedByEnemy flag: adjacent tiles for melee attackers, straight rays for ranged ones. Only
 * after that are the preview sprites shown. HideMoveDisplay is the one place flags and sprites are
 * reset, so every marked tile must be in the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovePreviewController : MonoBehaviour {

	public GameController GC;
	/// <summary>
	/// Can hold the same tile more than once when several units threaten it; showing or resetting
	/// it twice does no harm.
	/// </summary>
	public List<Tile> tilesHighlighted = new List<Tile>();

	public void DisplayMovePreview(){
		HideMoveDisplay();

		foreach(Unit unit in GC.units){
			switch(unit.unitType){
			case Unit.UnitType.enemyMelee:
			case Unit.UnitType.enemyBlocker:
				DisplayMeleePreview(unit);
				break;
			case Unit.UnitType.bomb:
				// A bomb is previewed only when its timer is 1; any other value adds nothing.
				if(unit.GetComponent<Bomb>().bombTimer == 1)
					DisplayMeleePreview(unit);
				break;
			case Unit.UnitType.enemyArcher:
			case Unit.UnitType.enemyRam:
			case Unit.UnitType.enemyFlying:
			case Unit.UnitType.enemyHook:
				DisplayRanged(unit);
				break;
			case Unit.UnitType.enemyMimic:
				// A mimic is previewed by its next planned ability; any ability type not listed
				// marks no tiles.
				switch(unit.GetComponent<AI>().nextAbilityType)
				{
				case Unit.AbilityType.meele:
					DisplayMeleePreview(unit);
					break;
				case Unit.AbilityType.ranged:
				case Unit.AbilityType.push:
				case Unit.AbilityType.hook:
				case Unit.AbilityType.teleport:
					DisplayRanged(unit);
					break;
				}
				break;
			}
		}
		foreach(Tile tile in tilesHighlighted){
			tile.previewSprite.gameObject.SetActive(true);
		}
	}

	public void HideMoveDisplay(){
		foreach(Tile tile in tilesHighlighted){
			tile.isAffectedByEnemy = false;
			tile.previewSprite.gameObject.SetActive(false);
		}
		tilesHighlighted.Clear();
	}

	private void DisplayRanged(Unit unit){

		// canPassUnit lets a ray continue through tiles that are neither floor nor wall, without
		// marking them. isEntirePath keeps a ray going through every occupied floor tile instead
		// of stopping at the first non-player unit.
		bool canPassUnit = false;
		bool isEntirePath = false;
		if(unit.unitType == Unit.UnitType.enemyMimic){
			var AT = unit.GetComponent<AI>().nextAbilityType;
			if(AT == Unit.AbilityType.teleport || AT == Unit.AbilityType.ranged || AT == Unit.AbilityType.hook)
				canPassUnit = true;
			if(AT == Unit.AbilityType.push)
				isEntirePath = true;
		}else{
			if(unit.unitType == Unit.UnitType.enemyFlying || unit.unitType == Unit.UnitType.enemyArcher|| unit.unitType == Unit.UnitType.enemyHook)
				canPassUnit = true;
			if(unit.unitType == Unit.UnitType.enemyRam)
				isEntirePath = true;
		}


		int xCheck = 1;
		int yCheck = 0;
		bool stop = false;

		// Casts one ray per direction (right, left, up, down), growing the offset one tile per
		// step until the grid edge or a stop. Example: for i 0, a unit at (2,3) checks (3,3), then
		// (4,3), and so on.
		for(int i = 0; i < 4; i++){

			switch (i){
			case 0:
				xCheck = 1;
				yCheck = 0;
				break;
			case 1:
				xCheck = -1;
				yCheck = 0;
				break;
			case 2:
				xCheck = 0;
				yCheck = 1;
				break;
			case 3:
				xCheck = 0;
				yCheck = -1;
				break;
			}

			stop = false;

			while(unit.y + yCheck >= 0 && unit.y + yCheck < GC.gridHeight && unit.x + xCheck >= 0 && unit.x + xCheck < GC.gridWidth && !stop)
			{
				if (GC.grid[unit.x + xCheck, unit.y + yCheck].type == Tile.Type.floor){

					if(GC.grid[unit.x + xCheck, unit.y + yCheck].unit != null)
						if(isEntirePath) {
							GC.grid[unit.x + xCheck, unit.y + yCheck].isAffectedByEnemy = true;
							tilesHighlighted.Add(GC.grid[unit.x + xCheck, unit.y + yCheck]);
						}
						else {
							// Without isEntirePath, a ray marks and passes the player's tile but
							// ends on the first other unit, which is still marked.
							if(GC.grid[unit.x + xCheck, unit.y + yCheck].unit != GC.player){
								GC.grid[unit.x + xCheck, unit.y + yCheck].isAffectedByEnemy = true;
								tilesHighlighted.Add(GC.grid[unit.x + xCheck, unit.y + yCheck]);
								stop = true;
							}else{
								GC.grid[unit.x + xCheck, unit.y + yCheck].isAffectedByEnemy = true;
								tilesHighlighted.Add(GC.grid[unit.x + xCheck, unit.y + yCheck]);
							}
						}
					else
					{
						GC.grid[unit.x + xCheck, unit.y + yCheck].isAffectedByEnemy = true;
						tilesHighlighted.Add(GC.grid[unit.x + xCheck, unit.y + yCheck]);
					}
						
				}else if(GC.grid[unit.x + xCheck, unit.y + yCheck].type != Tile.Type.wall){
					if(!canPassUnit)
						stop = true;
				}else {
					stop = true;
				}

				switch (i){
				case 0:
					xCheck++;
					break;
				case 1:
					xCheck--;
					break;
				case 2:
					yCheck++;
					break;
				case 3:
					yCheck--;
					break;
				}
			}


		}


	}

	private void DisplayMeleePreview(Unit unit){
		// Marks each in-bounds orthogonal neighbour that is floor, whether or not it is occupied.
		if (unit.x + 1 < GC.gridWidth && GC.grid[unit.x + 1, unit.y].type == Tile.Type.floor)
		{
			GC.grid[unit.x + 1, unit.y].isAffectedByEnemy = true;
			tilesHighlighted.Add(GC.grid[unit.x + 1, unit.y]);
		}
		
		
		if (unit.x - 1 >= 0 && GC.grid[unit.x - 1, unit.y].type == Tile.Type.floor)
		{
			GC.grid[unit.x - 1, unit.y].isAffectedByEnemy = true;
			tilesHighlighted.Add(GC.grid[unit.x - 1, unit.y]);
		}
		
		
		if (unit.y + 1 < GC.gridHeight && GC.grid[unit.x, unit.y + 1].type == Tile.Type.floor)
		{
			GC.grid[unit.x, unit.y + 1].isAffectedByEnemy = true;
			tilesHighlighted.Add(GC.grid[unit.x, unit.y + 1]);
		}

		if (unit.y - 1 >= 0 && GC.grid[unit.x, unit.y - 1].type == Tile.Type.floor)
		{
			GC.grid[unit.x, unit.y - 1].isAffectedByEnemy = true;
			tilesHighlighted.Add(GC.grid[unit.x, unit.y - 1]);
		}
	}
}
