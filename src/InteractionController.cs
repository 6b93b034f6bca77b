/*
 * Turns touch gestures into grid actions for the player unit. A tap picks a leap destination. A
 * drag measures how far the finger moved along one axis, turns that distance into a tile count,
 * highlights the reachable tiles in that line, and on release starts the chosen action (shield
 * bash, hook, shield throw or dash) with that direction and count. OnDrag and
 * CheckHowManyTilesToMove share the per-drag fields and the highlight state on GC.grid. Those
 * fields are reset only when a drag starts, so a drag's Updated calls depend on its Started phase.
 * In tutorial mode, read from ObscuredPrefs, actions are accepted only on specific tutorial steps,
 * sometimes with a required direction and tile count, and most refused cases set GC.canTap back to
 * true.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class InteractionController : MonoBehaviour {
	/// <summary>
	/// Screen position where the current drag began. Every Updated phase measures from it, so it
	/// holds a meaningful value only after a Started phase.
	/// </summary>
	private Vector2 startDragPosition;
	/// <summary>
	/// Makes the swipe sector get sampled only once per drag, on the first Updated phase, so a drag
	/// that later curves keeps its first direction.
	/// </summary>
	private bool dragDirSet = false;
	public Camera cam;
	/// <summary>
	/// Number of tiles currently selected along the drag line; Ended acts only if it is above zero.
	/// It starts at 0 each drag and rises only when a line tile is accepted, which also sets
	/// moveDir, so moveDir always comes from this drag whenever the count is positive.
	/// </summary>
	private int currentTilesMoved;
	/// <summary>
	/// Axis lock. Once it is "left" or "right", the up and down branches are refused for the rest
	/// of the drag, and the reverse.
	/// </summary>
	private string dragDirection = "empty";
	private Unit.MoveDir moveDir;
	/// <summary>
	/// True from a Started phase that passed the action checks until Ended. Ended clears it, so a
	/// stray Updated or second Ended does nothing.
	/// </summary>
	private bool canDrag;
	private FingerGestures.SwipeDirection swipeDir;

	[HideInInspector] public GameController GC;

	/// <summary>
	/// Last raw tile count that CheckHowManyTilesToMove handled. Repeats of it are skipped, so the
	/// loop and grid scans don't rerun every frame. It is reset to -1 at drag start, so 99 only
	/// matters before the first drag.
	/// </summary>
	private int lastTileChecked = 99;
	/// <summary>
	/// Exclusive limit on the loop index of selectable tiles; with 11, at most ten tiles. A
	/// blocking tile lowers it to that index, and a hook target to one past it. Only drag start
	/// restores it, so a block holds for the whole drag.
	/// </summary>
	private int stopSelectionAt = 11;


	/// <summary>
	/// Signed, not absolute: start minus end. Dragging left gives a positive x value and right a
	/// negative one; CheckHowManyTilesToMove flips the sign where its direction needs it.
	/// </summary>
	float Distance(float start, float end) {
		return start - end;
	}


	/// <summary>
	/// Runs only while leap is the active action and the game isn't paused. The tapped collider's
	/// parent must carry a Tile component.
	/// </summary>
	void OnTap(TapGesture gesture) {
		if (GC.activeAction == GameController.ActiveAction.leap && GC.isPause == false) {
			if (gesture.Selection != null && gesture.Selection.transform.parent.GetComponent<Tile>()) {
				Tile tile = gesture.Selection.transform.parent.GetComponent<Tile>();
				// In tutorial mode, step 22 accepts only grid[8,6] and advances the tutorial
				// before leaping. Any other tile at step 22, or any tap at step 21, only
				// re-enables taps. All other steps leap as normal.
				if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
					if (GC.tutorialController.tutorialStep == 22) {
						if (tile == GC.grid[8,6]) {
							GC.tutorialController.RemoveAllTextBubbles();
							GC.tutorialController.RemoveAllTutorialArrows();
							GC.tutorialController.tutorialStep++;
							GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());

							// Highlights are cleared before the leap coroutine starts, so the
							// markers drawn by ToggleLeapPositions don't stay on screen during the
							// leap.
							foreach (Tile t in GC.grid) {
								if (t.isHighlighted) {
									t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
								}
							}
							
							AudioController.Play("jumpSwoosh");
							StartCoroutine(GC.player.GetComponent<Player>().CoLeap(tile));
						} else {
							GC.canTap = true;
						}
					} else if (GC.tutorialController.tutorialStep == 21) {
						GC.canTap = true;
					} else {
						foreach (Tile t in GC.grid) {
							if (t.isHighlighted) {
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						AudioController.Play("jumpSwoosh");
						StartCoroutine(GC.player.GetComponent<Player>().CoLeap(tile));
					}
				} else {
					foreach (Tile t in GC.grid) {
						if (t.isHighlighted) {
							t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
						}
					}

					// Outside the tutorial, recording starts before the leap, as it does on the
					// non-tutorial shield, throw and dash paths.
					GC.gifRecorderController.StartRecord();
					AudioController.Play("jumpSwoosh");
					StartCoroutine(GC.player.GetComponent<Player>().CoLeap(tile));
				}
			}
		}
	}


	void OnDrag(DragGesture gesture) {
		// The whole gesture is ignored while taps are blocked or the game is paused, including its
		// Started phase. canDrag then stays false from the previous Ended, so later phases of that
		// drag do nothing even if the block lifts midway.
		if (GC.canTap && GC.isPause == false) {
			// Leap is chosen by tap, and idle means no action is selected, so drags are ignored
			// for both.
			if (GC.activeAction != GameController.ActiveAction.leap && GC.activeAction != GameController.ActiveAction.idle) {
				if (gesture.Phase == ContinuousGesturePhase.Started) {
					// Started resets every piece of per-drag state shared with
					// CheckHowManyTilesToMove. Without it, counts, limits and the axis lock would
					// carry over from the last drag.
					startDragPosition = gesture.Position;
					dragDirection = "empty";
					dragDirSet = false;
					currentTilesMoved = 0;
					stopSelectionAt = 11;
					lastTileChecked = -1;
					canDrag = true;
				}
				if (gesture.Phase == ContinuousGesturePhase.Updated) {
					if (canDrag) {
						if (dragDirSet == false) {
							// TotalMove is the motion since the drag began, so the sector comes
							// from the first movement that produced an Updated phase, not from
							// later frames.
							Vector2 direction = gesture.TotalMove.normalized;
							swipeDir = FingerGestures.GetSwipeSector(direction);

							dragDirSet = true;
						}

						//Drag left
						if (swipeDir == FingerGestures.SwipeDirection.Left && dragDirection != "up" && dragDirection != "down") {
							dragDirection = "left";
							
							// World-space x distance from the start point to the current finger
							// position, converted through cam. The tile thresholds in
							// CheckHowManyTilesToMove are therefore compared against world units.
							float distanceDragged = Distance(cam.ScreenToWorldPoint(startDragPosition).x, cam.ScreenToWorldPoint(gesture.Position).x);
							CheckHowManyTilesToMove(distanceDragged, swipeDir);
						}

						//Drag right
						else if (swipeDir == FingerGestures.SwipeDirection.Right && dragDirection != "up" && dragDirection != "down") {
							dragDirection = "right";

							float distanceDragged = Distance(cam.ScreenToWorldPoint(startDragPosition).x, cam.ScreenToWorldPoint(gesture.Position).x);
							CheckHowManyTilesToMove(distanceDragged, swipeDir);
						}

						//Drag up
						else if (swipeDir == FingerGestures.SwipeDirection.Up && dragDirection != "left" && dragDirection != "right") {
							dragDirection = "up";

							// Up and down measure y differences. The Up branch of
							// CheckHowManyTilesToMove negates the resulting count and the Down
							// branch keeps it, mirroring right and left.
							float distanceDragged = Distance(cam.ScreenToWorldPoint(startDragPosition).y, cam.ScreenToWorldPoint(gesture.Position).y);
							CheckHowManyTilesToMove(distanceDragged, swipeDir);
						}

						//Drag down
						else if (swipeDir == FingerGestures.SwipeDirection.Down && dragDirection != "left" && dragDirection != "right") {
							dragDirection = "down";

							float distanceDragged = Distance(cam.ScreenToWorldPoint(startDragPosition).y, cam.ScreenToWorldPoint(gesture.Position).y);
							CheckHowManyTilesToMove(distanceDragged, swipeDir);
						}
					}
				}
				if (gesture.Phase == ContinuousGesturePhase.Ended) {
					if (canDrag) {
						// Highlights are cleared on every release, whether or not an action
						// follows.
						foreach (Tile t in GC.grid) {
							if (t.isHighlighted) {
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
							}
						}

						canDrag = false;

						// A release with no selected tile does nothing further and leaves
						// GC.canTap true, so the chosen action stays ready for another drag.
						if (currentTilesMoved > 0) {
							// canTap goes false before any action coroutine starts, blocking new
							// taps and drags. Branches that refuse the move set it back to true.
							GC.canTap = false;
							if (GC.activeAction == GameController.ActiveAction.shield) {
								if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
									//Tutorial
									if (GC.tutorialController.tutorialStep == 3) {
										GC.tutorialController.RemoveAllTextBubbles();
										GC.tutorialController.RemoveAllTutorialArrows();
										GC.tutorialController.tutorialStep+= 1;
										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									} else if (GC.tutorialController.tutorialStep == 4) {
										GC.tutorialController.RemoveAllTextBubbles();
										GC.tutorialController.tutorialStep+= 1;
										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									} else if (GC.tutorialController.tutorialStep == 5) {
										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									} else if (GC.tutorialController.tutorialStep == 6) {
										// Step 6 requires exactly two tiles to the right. Anything
										// else reverts to the shield pose and re-enables input
										// without moving.
										if (moveDir == Unit.MoveDir.right && currentTilesMoved == 2) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											GC.tutorialController.tutorialStep++;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
											StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
											AudioController.Play("shieldSwoosh");
										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									} else if (GC.tutorialController.tutorialStep == 8 || GC.tutorialController.tutorialStep == 11 || GC.tutorialController.tutorialStep == 18
									|| GC.tutorialController.tutorialStep == 19 || GC.tutorialController.tutorialStep == 26) {
										StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
										StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
										AudioController.Play("shieldSwoosh");
									} else if (GC.tutorialController.tutorialStep == 12) {
										// Step 12 refuses the bash outright and only reopens
										// input.
										GC.canTap = true;
									} else if (GC.tutorialController.tutorialStep == 23) {
										// Step 23 requires exactly two tiles down and advances the
										// tutorial when met.
										if (moveDir == Unit.MoveDir.down && currentTilesMoved == 2) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											GC.tutorialController.tutorialStep++;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
											StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
											AudioController.Play("shieldSwoosh");
										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									} else if (GC.tutorialController.tutorialStep == 25) {
										// Step 25 requires three tiles left and clears the
										// prompts, but unlike steps 6 and 23 it leaves the step
										// counter unchanged.
										if (moveDir == Unit.MoveDir.left && currentTilesMoved == 3) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
											StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
											AudioController.Play("shieldSwoosh");
										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									} else {
										GC.canTap = true;
									}
								} else {
									GC.gifRecorderController.StartRecord();
									StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldBash, 99));
									StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
									AudioController.Play("shieldSwoosh");
								}
							} else if (GC.activeAction == GameController.ActiveAction.hook) {
								if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
									// Hook steps 14, 16 and 30 each demand one direction and
									// count: right 5, left 2 and up 3. A mismatch returns to the
									// inactive hook pose and reopens input.
									if (GC.tutorialController.tutorialStep == 14) {
										if (moveDir == Unit.MoveDir.right && currentTilesMoved == 5) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											GC.tutorialController.tutorialStep++;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());
											AudioController.Play("hookThrow");
											StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));

										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
											GC.canTap = true;
										}
									} else if (GC.tutorialController.tutorialStep == 16) {
										if (moveDir == Unit.MoveDir.left && currentTilesMoved == 2) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											GC.tutorialController.tutorialStep++;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());
											AudioController.Play("hookThrow");
											StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));

										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
											GC.canTap = true;
										}
									} else if (GC.tutorialController.tutorialStep == 18 || GC.tutorialController.tutorialStep == 19) {
										AudioController.Play("hookThrow");
										StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
									} else if (GC.tutorialController.tutorialStep == 30) {
										if (moveDir == Unit.MoveDir.up && currentTilesMoved == 3) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											GC.tutorialController.tutorialStep++;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());
											AudioController.Play("hookThrow");
											StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));

										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
											GC.canTap = true;
										}
									} else {
										GC.canTap = true;
									}
								} else {
									AudioController.Play("hookThrow");
									StartCoroutine(GC.player.hookUnit.CoHook(moveDir, currentTilesMoved, GC.player));
								}
							} else if (GC.activeAction == GameController.ActiveAction.throwShield) {
								if (ObscuredPrefs.GetString("gameMode") == "tutorial") {
									// Only step 29 is handled for the throw in the tutorial, and
									// it requires exactly four tiles up.
									if (GC.tutorialController.tutorialStep == 29) {
										if (moveDir == Unit.MoveDir.up && currentTilesMoved == 4) {
											GC.tutorialController.RemoveAllTextBubbles();
											GC.tutorialController.RemoveAllTutorialArrows();
											GC.tutorialController.tutorialStep++;
											GC.tutorialController.StartCoroutine(GC.tutorialController.CoNextTutorialStep());
											GC.Shake(8f, 0.2f);
											AudioController.Play("shieldThrow");
											StartCoroutine(GC.player.GetComponent<Player>().CoThrow(moveDir, currentTilesMoved));
										} else {
											StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 99));
											GC.canTap = true;
										}
									}
								} else {
									GC.gifRecorderController.StartRecord();
									// The throw shakes the view through GC.Shake before the throw
									// coroutine starts.
									GC.Shake(8f, 0.2f);
									AudioController.Play("shieldThrow");
									
									StartCoroutine(GC.player.GetComponent<Player>().CoThrow(moveDir, currentTilesMoved));
								}
							} else if (GC.activeAction == GameController.ActiveAction.dash) {
								// Dash has no tutorial branch, so it records and moves the same
								// way in every mode. isDashing is set before CoMove starts.
								GC.gifRecorderController.StartRecord();
								GC.player.isDashing = true;
								AudioController.Play("shieldSwoosh");
								StartCoroutine(GC.player.moveUnit.CoMove(moveDir, currentTilesMoved, 99));
							} else {
								// Any other action that still had a selection only reopens input.
								GC.canTap = true;
							}
						}
						
					}
				}
			}
		}
	}


	/// <summary>
	/// Turns a signed drag distance into a tile count. It then grows or shrinks the highlighted
	/// line from the player in dir and stores the count and moveDir for OnDrag's Ended phase. Each
	/// of the four branches follows the same pattern, differing only in axis, sign and grid bound.
	/// </summary>
	void CheckHowManyTilesToMove(float distanceDragged, FingerGestures.SwipeDirection dir) {
		float tileDragSize = 128;
		float distance = distanceDragged;
		if (distance < 0)
			distance *= -1;
		// The size of each tile step shrinks by 8% of the total drag, so longer drags need less
		// extra motion per tile. Examples: 50 gives a size of 124 and 0.40, rounded to 0; 100
		// gives 120 and 0.83, rounded to 1; 200 gives 112 and 1.79, rounded to 2.
		tileDragSize -= (distance * 0.08f);
		// Rounding uses the signed distance, so dragging against this branch's direction yields a
		// negative count that the >= 0 guard below drops.
		int tilesToMove = (int)Mathf.Round(distanceDragged / tileDragSize);

		if (dir == FingerGestures.SwipeDirection.Left) {
			// Three guards: the count changed, it is not negative, and it differs from the last
			// handled count. The last guard matters when a block keeps currentTilesMoved below
			// tilesToMove. For example, blocked at 1 while tilesToMove stays 3, repeated calls
			// with 3 are skipped.
			if (currentTilesMoved != tilesToMove && tilesToMove >= 0 && tilesToMove != lastTileChecked) {
				lastTileChecked = tilesToMove;
				if (currentTilesMoved < tilesToMove) {
					// The active pose is set only when the new count is exactly one.
					if (tilesToMove == 1) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
						}
					}
					// Walks every index from 1 to the new count, rechecking nearer tiles too. Each
					// accepted tile sets currentTilesMoved to its index, so the count ends at the
					// farthest reachable tile.
					for (int i = 1; i <= tilesToMove; i++) {
						if (i < stopSelectionAt) {
							// Out-of-grid indices are skipped without changing the limit, so the
							// count stays at the last in-grid tile.
							if (GC.player.x - i >= 0) {
								// Floor is passable for every action. Lava is passable only for
								// hook and throwShield.
								if (GC.grid[GC.player.x - i, GC.player.y].type == Tile.Type.floor 
								|| (GC.grid[GC.player.x - i, GC.player.y].type == Tile.Type.lava && (GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))) {
									// A hook stops at the first occupied tile. The limit becomes i
									// + 1, so that tile is included but nothing beyond it.
									if (GC.grid[GC.player.x - i, GC.player.y].unit != null && GC.activeAction == GameController.ActiveAction.hook) {
										stopSelectionAt = i + 1;
									}
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.left;
									GC.player.GetComponent<Player>().Turn("left");
									
									foreach (Tile t in GC.grid) {
										if (t.x >= GC.player.x - i && t.x < GC.player.x && t.y == GC.player.y) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
								} else if (GC.grid[GC.player.x - i, GC.player.y].type == Tile.Type.wall && GC.grid[GC.player.x - i, GC.player.y].isHookWall && GC.activeAction == GameController.ActiveAction.hook) {
									stopSelectionAt = i + 1;
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.left;

									foreach (Tile t in GC.grid) {
										if (t.x >= GC.player.x - i && t.x < GC.player.x && t.y == GC.player.y) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
									GC.player.GetComponent<Player>().Turn("left");
								} else {
									// Any other tile blocks the line, and the limit becomes i so
									// neither it nor later tiles are selected. Example: player at
									// x = 5, wall at x = 3, count 2. Index 1 selects x = 4, index
									// 2 sets the limit to 2, and the count stays 1.
									stopSelectionAt = i;
								}
							}
						} else {
							// Past the limit, all highlights are cleared and only the
							// stopSelectionAt - 1 allowed tiles are redrawn. This happens once per
							// index beyond the limit.
							foreach (Tile t in GC.grid) {
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
								if (t.x >= GC.player.x - (stopSelectionAt - 1) && t.x < GC.player.x && t.y == GC.player.y) {
									t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
								}
							}
						}
					}
				} else {
					// Shrinking takes the count straight from the distance, since a shorter line
					// was already checked. Only tiles beyond the new end lose their highlight.
					currentTilesMoved = tilesToMove;
					foreach (Tile t in GC.grid) {
						if (t.x < GC.player.x - tilesToMove && t.y == GC.player.y) {
							t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
						}
					}
					// Back at zero, the action's pose returns to its inactive form.
					if (currentTilesMoved == 0) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
						}
					}
				}
			}
		} else if (dir == FingerGestures.SwipeDirection.Right) {
			// Right drags give a negative distance, so the count is negated to become positive.
			tilesToMove = tilesToMove * -1;
			if (currentTilesMoved != tilesToMove && tilesToMove >= 0 && tilesToMove != lastTileChecked) {
				lastTileChecked = tilesToMove;
				if (currentTilesMoved < tilesToMove) {
					if (tilesToMove == 1) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
						}
					}
					for (int i = 1; i <= tilesToMove; i++) {
						if (i < stopSelectionAt) {
							// Mirrors the Left branch with x + i, bounded by gridWidth.
							if (GC.player.x + i < GC.gridWidth) {
								if (GC.grid[GC.player.x + i, GC.player.y].type == Tile.Type.floor 
								|| (GC.grid[GC.player.x + i, GC.player.y].type == Tile.Type.lava && (GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))) {
									if (GC.grid[GC.player.x + i, GC.player.y].unit != null && GC.activeAction == GameController.ActiveAction.hook) {
										stopSelectionAt = i + 1;
									}
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.right;
									
									foreach (Tile t in GC.grid) {
										if (t.x <= GC.player.x + i && t.x > GC.player.x && t.y == GC.player.y) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
									GC.player.GetComponent<Player>().Turn("right");
								} else if (GC.grid[GC.player.x + i, GC.player.y].type == Tile.Type.wall && GC.grid[GC.player.x + i, GC.player.y].isHookWall && GC.activeAction == GameController.ActiveAction.hook) {
									stopSelectionAt = i + 1;
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.right;

									foreach (Tile t in GC.grid) {
										if (t.x <= GC.player.x + i && t.x > GC.player.x && t.y == GC.player.y) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
									GC.player.GetComponent<Player>().Turn("right");
								} else {
									stopSelectionAt = i;
								}
							}
						} else {
							foreach (Tile t in GC.grid) {
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
								if (t.x <= GC.player.x + stopSelectionAt - 1 && t.x > GC.player.x && t.y == GC.player.y) {
									t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
								}
							}
						}
					}
				} else {
					currentTilesMoved = tilesToMove;
					foreach (Tile t in GC.grid) {
						if (t.x > GC.player.x + tilesToMove && t.y == GC.player.y) {
							t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
						}
					}
					if (currentTilesMoved == 0) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
						}
					}
				}
			}
		} else if (dir == FingerGestures.SwipeDirection.Up) {
			// Up is negated like Right and walks toward y - i. Turn is called only on the
			// horizontal branches, never here or for Down.
			tilesToMove = tilesToMove * -1;
			if (currentTilesMoved != tilesToMove && tilesToMove >= 0 && tilesToMove != lastTileChecked) {
				lastTileChecked = tilesToMove;
				if (currentTilesMoved < tilesToMove) {
					if (tilesToMove == 1) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
						}
					}
					for (int i = 1; i <= tilesToMove; i++) {
						if (i < stopSelectionAt) {
							if (GC.player.y - i >= 0) {
								if (GC.grid[GC.player.x, GC.player.y - i].type == Tile.Type.floor 
								|| (GC.grid[GC.player.x, GC.player.y - i].type == Tile.Type.lava && (GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))) {
									if (GC.grid[GC.player.x, GC.player.y - i].unit != null && GC.activeAction == GameController.ActiveAction.hook) {
										stopSelectionAt = i + 1;
									}
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.up;

									foreach (Tile t in GC.grid) {
										if (t.y >= GC.player.y - i && t.y < GC.player.y && t.x == GC.player.x) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
								} else if (GC.grid[GC.player.x, GC.player.y - i].type == Tile.Type.wall && GC.grid[GC.player.x, GC.player.y - i].isHookWall && GC.activeAction == GameController.ActiveAction.hook) {
									stopSelectionAt = i + 1;
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.up;

									foreach (Tile t in GC.grid) {
										if (t.y >= GC.player.y - i && t.y < GC.player.y && t.x == GC.player.x) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
								} else {
									stopSelectionAt = i;
								}
							}
						} else {
							foreach (Tile t in GC.grid) {
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
								if (t.y >= GC.player.y - (stopSelectionAt - 1) && t.y < GC.player.y && t.x == GC.player.x) {
									t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
								}
							}
						}
					}
				} else {
					currentTilesMoved = tilesToMove;
					foreach (Tile t in GC.grid) {
						if (t.y < GC.player.y - tilesToMove && t.x == GC.player.x) {
							t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
						}
					}
					if (currentTilesMoved == 0) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
						}
					}
				}
			}
		} else if (dir == FingerGestures.SwipeDirection.Down) {
			// Down keeps the sign, like Left, and walks toward y + i, bounded by gridHeight.
			if (currentTilesMoved != tilesToMove && tilesToMove >= 0 && tilesToMove != lastTileChecked) {
				lastTileChecked = tilesToMove;
				if (currentTilesMoved < tilesToMove) {
					if (tilesToMove == 1) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldActive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookActive, 99));
						}
					}
					for (int i = 1; i <= tilesToMove; i++) {
						if (i < stopSelectionAt) {
							if (GC.player.y + i < GC.gridHeight) {
								if (GC.grid[GC.player.x, GC.player.y + i].type == Tile.Type.floor 
								|| (GC.grid[GC.player.x, GC.player.y + i].type == Tile.Type.lava && (GC.activeAction == GameController.ActiveAction.hook || GC.activeAction == GameController.ActiveAction.throwShield))) {
									if (GC.grid[GC.player.x, GC.player.y + i].unit != null && GC.activeAction == GameController.ActiveAction.hook) {
										stopSelectionAt = i + 1;
									}
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.down;
									
									foreach (Tile t in GC.grid) {
										if (t.y <= GC.player.y + i && t.y > GC.player.y && t.x == GC.player.x) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
								} else if (GC.grid[GC.player.x, GC.player.y + i].type == Tile.Type.wall && GC.grid[GC.player.x, GC.player.y + i].isHookWall && GC.activeAction == GameController.ActiveAction.hook) {
									stopSelectionAt = i + 1;
									currentTilesMoved = i;
									moveDir = Unit.MoveDir.down;
									foreach (Tile t in GC.grid) {
										if (t.y <= GC.player.y + i && t.y > GC.player.y && t.x == GC.player.x) {
											t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
										}
									}
								} else {
									stopSelectionAt = i;
								}
							}
						} else {
							foreach (Tile t in GC.grid) {
								t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
								if (t.y <= GC.player.y + (stopSelectionAt - 1) && t.y > GC.player.y && t.x == GC.player.x) {
									t.ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
								}
							}
						}
					}
				} else {
					currentTilesMoved = tilesToMove;
					foreach (Tile t in GC.grid) {
						if (t.y > GC.player.y + tilesToMove && t.x == GC.player.x) {
							t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
						}
					}
					if (currentTilesMoved == 0) {
						if (GC.activeAction == GameController.ActiveAction.shield || GC.activeAction == GameController.ActiveAction.throwShield) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shieldInactive, 99));
						}
						if (GC.activeAction == GameController.ActiveAction.hook) {
							StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.hookInactive, 99));
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// When active is true, highlights leap targets; otherwise clears every highlighted tile. The
	/// targets are four lines of three cells two tiles from the player: rows y-2 and y+2 at
	/// x-1..x+1, and columns x+2 and x-2 at y-1..y+1. That makes twelve cells with the diagonal
	/// corners left out.
	/// </summary>
	public void ToggleLeapPositions(bool active) {
		Unit player = GC.player;
		if (active) {
			int x = 0;
			int y = 0;
			// Each indexZ sets a starting offset and the axis to step along. For example, indexZ 2
			// starts at (+2, -1) and steps y to reach (+2, 0) and (+2, +1).
			for (int indexZ = 0; indexZ < 4; indexZ++) {
				if (indexZ == 0) {
					y = -2;
					x = -1;
				} else if (indexZ == 1) {
					y = 2;
					x = -1;
				} else if (indexZ == 2) {
					y = -1;
					x = 2;
				} else if (indexZ == 3) {
					y = -1;
					x = -2;
				}
				for (int indexY = 0; indexY < 3; indexY++) {
					// A cell is marked only when it lies inside the grid, is floor and holds no
					// unit, so lava, walls and occupied cells are never offered.
					if (player.y +y >= 0 && player.y + y < GC.gridHeight
					&& player.x + x >= 0 && player.x + x < GC.gridWidth
					&& GC.grid[player.x + x, player.y + y].type == Tile.Type.floor 
					&& GC.grid[player.x + x, player.y + y].unit == null) {
						GC.grid[player.x + x, player.y + y].ToggleSelectionSprite(true, false, Tile.SelectionType.empty);
					}

					// Steps the offset after each check. After a line's third cell, the next
					// indexZ overwrites both offsets.
					if (indexZ == 0)
						x++;
					else if (indexZ == 1)
						x++;
					else if (indexZ == 2)
						y++;
					else if (indexZ == 3)
						y++;
				}
			}
		} else {
			// Deactivation clears every highlighted tile on the grid, not only the leap targets.
			foreach (Tile t in GC.grid) {
				if (t.isHighlighted) {
					t.ToggleSelectionSprite(false, false, Tile.SelectionType.empty);
				}
			}
		}
	}
}
