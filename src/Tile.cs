/*
 * Holds one grid cell's terrain type, state flags and the sprites that draw it. Crack moves a tile
 * through two stages, cracked floor and then lava, reading neighbours and depth from
 * GameController.Instance. ToggleSelectionSprite shows or hides the icon for the active player
 * action or an enemy threat. MoveTileToLayer stacks every child sprite relative to the base
 * sorting order.
 */
using UnityEngine;
using PathologicalGames;
using GAF.Core;
using System;

public class Tile : MonoBehaviour {

	public tk2dSprite sprite;
	public Unit unit;
	public tk2dSprite runeSprite;
	public tk2dSprite selectionSprite;
	public tk2dSprite previewSprite;
	public tk2dSprite spikeSpriteTop;
	public tk2dSprite spikeSpriteBottom;
	public tk2dSprite spikeSpriteLeft;
	public tk2dSprite spikeSpriteRight;
	public BoxCollider boxCollider;
	public GAFMovieClip swf;

	public int x, y;
	public int ID;
	public Type type;
	public bool isSpikeWall;
	public bool isHookWall;
	public bool hasRune;
	public bool isExit;
	public bool isExitLocked;
	public bool isHighlighted;
	/// <summary>
	/// Set by the first Crack call; the next call turns the tile into lava.
	/// </summary>
	public bool isCracked;
	public bool isAffectedByEnemy;
	/// <summary>
	/// For player highlights this is hook for the hook action and shield for every other action; it
	/// is empty when the tile is not highlighted.
	/// </summary>
	public SelectionType currentSelectionType;
	public RuneDir runeDir;

	public enum SelectionType {
		empty,
		shield,
		hook,
		push,
		arrow
	}

	public enum Type {
		floor,
		wall,
		lava,
		exit
	}

	public enum RuneDir {
		up,
		down,
		left,
		right
	}

	public ParticleSystem lavaParticle;

	public void MoveTileToLayer(int layer) {
		
		// Example: layer 10 puts the base at 10, the rune and spikes at 11, and the preview and
		// selection at 12, so overlays always draw above the floor.
		sprite.SortingOrder = layer;
		runeSprite.SortingOrder = layer + 1;
		previewSprite.SortingOrder = layer + 2;
		spikeSpriteTop.SortingOrder = layer + 1;
		spikeSpriteBottom.SortingOrder = layer + 1;
		spikeSpriteLeft.SortingOrder = layer + 1;
		spikeSpriteRight.SortingOrder = layer + 1;
		selectionSprite.SortingOrder = layer + 2;

	}

	public void Crack() {
		if (isCracked) {

			// A rune on the tile is removed and hidden before the tile turns to lava.
			if (hasRune) {
				hasRune = false;
				runeSprite.gameObject.SetActive(false);
			}

			AudioController.Play("jumpImpact");

			SortingLayerExposed particle = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
			particle.transform.parent = GameController.Instance.tileAnchor.transform;
			particle.transform.localPosition = transform.localPosition;
			// Placed 25 above the value GetNextHighestSortingLayer returns, so the burst draws
			// above that layer.
			particle.order = GameController.Instance.layerManager.GetNextHighestSortingLayer() + 25;
			particle.UpdateOrder(0);

			type = Tile.Type.lava;
			sprite.SetSprite("tileLava");
			// The static lava sprite is made fully transparent; the animated lava clip spawned
			// below provides the visible surface.
			sprite.color = new Color(1f, 1f, 1f, 0f);;
			// The tile sinks 35 units while the selection sprite is raised to 39 in local space,
			// which keeps a highlight near its old screen position.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 35f, 0f);
			selectionSprite.transform.localPosition = new Vector3(0, 39, 0);
			name = "Lava " + x + "/" + y;

			swf = PoolManager.Pools["Pool"].Spawn("lava").GetComponent<GAFMovieClip>();
			swf.transform.parent = transform;
			swf.transform.localPosition = Vector3.zero;
			// Each renderer of the clip takes the tile's base sorting order, so overlays at +1 and
			// +2 still draw above it.
			foreach (Renderer rend in swf.GetComponentsInChildren<Renderer>()) {
				rend.sortingOrder = sprite.SortingOrder;
			}
						
		}
		else {

			isCracked = true;
			
			// First crack: the sprite variant depends on the left neighbour. A wall there, or no
			// neighbour at column 0, selects the wall-edge crack art.
			if (x - 1 >= 0) {
				if (GameController.Instance.grid[x - 1, y].type == Tile.Type.wall) {
					sprite.SetSprite("tileFloorCrackWall");
					// The gold variant replaces the plain one when the current depth equals
					// maxDepth.
					if (GameController.Instance.maxDepth == GameController.Instance.depth) {
						sprite.SetSprite("tileFloorCrackWall_Gold");
					}
				}
				else {
					sprite.SetSprite("tileFloorCrack");
					if (GameController.Instance.maxDepth == GameController.Instance.depth) {
						sprite.SetSprite("tileFloorCrack_Gold");
					}
				}
			}
			else {
				sprite.SetSprite("tileFloorCrackWall");
				if (GameController.Instance.maxDepth == GameController.Instance.depth) {
					sprite.SetSprite("tileFloorCrackWall_Gold");
				}
			}

			lavaParticle = PoolManager.Pools["Pool"].Spawn("lavaParticle").GetComponent<ParticleSystem>();
			lavaParticle.transform.parent = transform;
			lavaParticle.transform.localPosition = Vector3.zero;
			// Lava particles draw three orders above the tile, which is above every overlay set by
			// MoveTileToLayer.
			lavaParticle.GetComponent<SortingLayerExposed>().UpdateOrder(sprite.SortingOrder + 3);

		}

	}
	
	public void ToggleSelectionSprite(bool active, bool isEnemey, SelectionType enemySelectionType = SelectionType.empty) {
		
		if (active) {
			
			isHighlighted = true;

			// Enemy highlights use enemySelectionType and leave currentSelectionType untouched.
			// Shield or empty still set isHighlighted but show no new icon.
			if (isEnemey) {

				switch(enemySelectionType) {

					case SelectionType.hook:

						selectionSprite.SetSprite("selectionEnemyHook");
						selectionSprite.gameObject.SetActive(true);

						break;

					case SelectionType.push:

						selectionSprite.SetSprite("selectionEnemyPush");
						selectionSprite.gameObject.SetActive(true);

						break;

					case SelectionType.arrow:

						selectionSprite.SetSprite("selectionEnemyArrow");
						selectionSprite.gameObject.SetActive(true);

						break;

				}

			}
			else {
			
				switch(GameController.Instance.activeAction) {
					
					case GameController.ActiveAction.hook:
						
						currentSelectionType = SelectionType.hook;
						selectionSprite.SetSprite("selectionIconHook");
						selectionSprite.gameObject.SetActive(true);
						
						break;
					
					case GameController.ActiveAction.shield:
						
						currentSelectionType = SelectionType.shield;
						selectionSprite.SetSprite("selectionIconShield");
						selectionSprite.gameObject.SetActive(true);
						
						break;
					
					case GameController.ActiveAction.throwShield:
						
						currentSelectionType = SelectionType.shield;
						selectionSprite.SetSprite("selectionIconShield");
						selectionSprite.gameObject.SetActive(true);
						
						break;
					
					case GameController.ActiveAction.dash:
						
						currentSelectionType = SelectionType.shield;
						selectionSprite.SetSprite("selectionIconDash");
						selectionSprite.gameObject.SetActive(true);
						
						break;
					
					case GameController.ActiveAction.leap:
						
						// Leap is the only action that also enables the collider, and it is
						// disabled again when the highlight is cleared.
						currentSelectionType = SelectionType.shield;

						if (GameController.Instance.canLeapStun) {
							selectionSprite.SetSprite("selectionIconLeapStun");
						}
						else {
							selectionSprite.SetSprite("selectionIconJump");
						}

						selectionSprite.gameObject.SetActive(true);
						boxCollider.enabled = true;

						break;

					default:

						currentSelectionType = SelectionType.shield;
						selectionSprite.SetSprite("selectionIconDash");
						selectionSprite.gameObject.SetActive(true);

						break;
						
				}
				
			}
				
		}
		else {
			
			isHighlighted = false;
			currentSelectionType = SelectionType.empty;
			selectionSprite.gameObject.SetActive(false);

			if (boxCollider.enabled) {
				boxCollider.enabled = false;
			}
			

		}
		
	}
	      
}
