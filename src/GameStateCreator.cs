/*
 * Rebuilds a level from a saved GameState. It first copies run-wide values onto the
 * GameController, then fills its grid in four row-major passes over the saved tile list. The first
 * pass spawns pooled tiles and sets their floor, wall and lava looks. After UpdateVisuals, the
 * second pass marks cracked tiles and the exit, and the third spawns the player, shield and enemy
 * units. The fourth places thrown bombs last, because each bomb links to the unit already standing
 * at its saved thrower coordinates; all passes share one index counter, and the method ends by
 * starting the controller's next turn.
 */
using UnityEngine;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class GameStateCreator : MonoBehaviour
{
    /// <summary>
    /// The controller whose fields, grid, anchors and UI this class writes into; Awake overwrites
    /// any Inspector value with the GameController on the same GameObject, so one must be there
    /// before CreateGameState is called.
    /// </summary>
    public GameController GC;

    void Awake()
    {
        GC = GetComponent<GameController>();
    }

    /// <summary>
    /// Passes retryJson on to SaveStateManager; the default "empty" serves as the no-retry marker
    /// tested at the end. GC.grid, gridXPos and gridYPos must be sized for gridWidth by gridHeight,
    /// and the saved tile list must hold at least gridWidth × gridHeight entries, since every pass
    /// reads them all by index.
    /// </summary>
    public void CreateGameState(string retryJson = "empty")
    {
        GameState gameState = SaveStateManager.Instance.LoadGameState(retryJson);
        // Run-wide values are copied before any tile is built because the tile and exit passes
        // compare depth with maxDepth to choose gold sprites and the chest.
        GC.playerHealth = gameState.gameData.playerHealth;
        GC.depth = gameState.gameData.depth;
        GC.maxDepth = gameState.gameData.maxDepth;
        GC.chainedKills = gameState.gameData.chainedKills;
        GC.killChain = gameState.gameData.killChain;
        GC.maxChainedKill = gameState.gameData.maxChainedKill;
        GC.canLeapStun = gameState.gameData.canLeapStun;
        GC.ID = gameState.gameData.ID;
        // hasRetried is taken from the save here but is forced to true at the end whenever
        // retryJson is anything other than "empty".
        GC.hasRetried = gameState.gameData.hasRetried;
        GC.retryJson = gameState.gameData.retryJson;

        // The UI is refreshed right after the copy, before the grid exists; the player pass may
        // refresh the buttons again when the player has no shield.
        GC.uiController.UpdateButtonUI();
        GC.uiController.UpdateUI();

        // index walks the saved tiles in row-major order, so index = y × gridWidth + x; with
        // gridWidth 7, cell (2, 1) reads entry 9. Each pass resets it to 0 and increments it for
        // every cell, empty or not, which keeps all four passes aligned with the same entries.
        int index = 0;
        // Base layer: floors use it as is, walls add their row, so a wall at y = 3 goes to layer
        // 8.
        int layer = 5;

        for (int y = 0; y < GC.gridHeight; y++)
        {
            for (int x = 0; x < GC.gridWidth; x++)
            {
                Tile _tile = PoolManager.Pools["Pool"].Spawn("Tile").GetComponent<Tile>();
                _tile.transform.parent = GC.tileAnchor;
                // Tiles are placed from the column and row lookup tables and raised 44 units;
                // units and the chest use their own offsets from the same tables.
                _tile.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + 44);
                // The cell is stored in the grid before ClearTile and before any type is applied,
                // so every later pass can reach each tile through GC.grid[x, y].
                GC.grid[x, y] = _tile;
                GC.levelController.ClearTile(_tile);

                // The tile's ID and coordinates come from the saved entry, not from the loop
                // counters; the exit name built in the second pass prints these saved values.
                _tile.ID = gameState.tiles[index].ID;
                _tile.x = gameState.tiles[index].x;
                _tile.y = gameState.tiles[index].y;

                // The stored integer is cast straight to Tile.Type; a value matching none of
                // floor, wall or lava gets no type-specific setup but still advances index.
                Tile.Type tileType = (Tile.Type)gameState.tiles[index].tileType;

                switch (tileType)
                {
                    case Tile.Type.floor:
                        _tile.type = Tile.Type.floor;
                        // Integer Random.Range excludes its upper bound, so this picks one of
                        // tileFloor0 to tileFloor4; on the deepest level (depth equal to maxDepth)
                        // the gold floor then replaces it.
                        _tile.sprite.SetSprite("tileFloor" + Random.Range(0, 5));
                        if (GC.depth == GC.maxDepth)
                        {
                            _tile.sprite.SetSprite("tileFloor_Gold");
                        }
                        _tile.MoveTileToLayer(layer);
                        _tile.name = "Floor " + x + "/" + y;

                        // A rune floor gets a RuneTile component at load, linked back to the tile,
                        // set up with false, turned to the saved direction and renamed.
                        if (gameState.tiles[index].hasRune == true)
                        {
                            RuneTile _runeTile = _tile.gameObject.AddComponent<RuneTile>();
                            _runeTile.tile = _tile;
                            _runeTile.Setup(false);
                            _runeTile.SetRuneDirection((Tile.RuneDir)gameState.tiles[index].runeDir);
                            _tile.name = "Floor Rune " + x + "/" + y;
                        }
                        break;

                    case Tile.Type.wall:
                        _tile.type = Tile.Type.wall;
                        _tile.sprite.SetSprite("tileWall");
                        if (GC.depth == GC.maxDepth)
                        {
                            _tile.sprite.SetSprite("tileWall_Gold");
                        }
                        _tile.MoveTileToLayer(layer + y);
                        _tile.name = "Wall " + x + "/" + y;

                        // A hook wall swaps to tileWallGold, or to tileWallGold_Gold on the
                        // deepest level, replacing the plain wall sprite set just above.
                        if (gameState.tiles[index].isHookWall == true)
                        {
                            _tile.isHookWall = true;
                            _tile.sprite.SetSprite("tileWallGold");
                            if (GC.depth == GC.maxDepth)
                            {
                                _tile.sprite.SetSprite("tileWallGold_Gold");
                            }
                            _tile.name = "Hook Wall " + x + "/" + y;

                        }

                        // A spike wall may also be a hook wall. Its SpikeWall takes all four sides
                        // from the save, and each side's spike sprite is switched on or off
                        // explicitly, so no side keeps a state it had before this load.
                        if (gameState.tiles[index].isSpikeWall == true)
                        {
                            _tile.isSpikeWall = true;
                            SpikeWall spikeWall = _tile.gameObject.AddComponent<SpikeWall>();
                            spikeWall.tile = _tile;
                            spikeWall.hasSpikesTop = gameState.tiles[index].hasSpikesTop;
                            spikeWall.hasSpikesBottom = gameState.tiles[index].hasSpikesBottom;
                            spikeWall.hasSpikesLeft = gameState.tiles[index].hasSpikesLeft;
                            spikeWall.hasSpikesRight = gameState.tiles[index].hasSpikesRight;

                            if (spikeWall.hasSpikesTop == true)
                            {
                                spikeWall.tile.spikeSpriteTop.gameObject.SetActive(true);
                            }
                            else
                            {
                                spikeWall.tile.spikeSpriteTop.gameObject.SetActive(false);
                            }
                            if (spikeWall.hasSpikesBottom == true)
                            {
                                spikeWall.tile.spikeSpriteBottom.gameObject.SetActive(true);
                            }
                            else
                            {
                                spikeWall.tile.spikeSpriteBottom.gameObject.SetActive(false);
                            }
                            if (spikeWall.hasSpikesLeft == true)
                            {
                                spikeWall.tile.spikeSpriteLeft.gameObject.SetActive(true);
                            }
                            else
                            {
                                spikeWall.tile.spikeSpriteLeft.gameObject.SetActive(false);
                            }
                            if (spikeWall.hasSpikesRight == true)
                            {
                                spikeWall.tile.spikeSpriteRight.gameObject.SetActive(true);
                            }
                            else
                            {
                                spikeWall.tile.spikeSpriteRight.gameObject.SetActive(false);
                            }
                            _tile.name = "Spike Wall " + x + "/" + y;
                            // setupDone is raised only after all four sides and their sprites have
                            // been set.
                            spikeWall.setupDone = true;

                            // When a hook wall also has bottom spikes, the bottom spike sprite is
                            // moved to y = -33 within the tile.
                            if (_tile.isHookWall && spikeWall.hasSpikesBottom)
                            {
                                _tile.spikeSpriteBottom.transform.localPosition = new Vector3(0, -33, 0);
                            }
                        }
                        break;

                    case Tile.Type.lava:
                        _tile.type = Tile.Type.lava;
                        _tile.sprite.SetSprite("tileLava");
                        // The lava tile's sprite is made fully transparent (alpha 0), the tile is
                        // shifted 35 units below its grid position, and its selection sprite is
                        // set 39 units up within it. The particle system and GAF clip spawned
                        // below are parented at the tile's origin, so they follow that shift.
                        _tile.sprite.color = new Color(1, 1, 1, 0);
                        _tile.transform.localPosition = new Vector3(_tile.transform.localPosition.x, _tile.transform.localPosition.y - 35, 0);
                        _tile.selectionSprite.transform.localPosition = new Vector3(0, 39, 0);
                        _tile.name = "Lava " + x + "/" + y;

                        _tile.lavaParticle = PoolManager.Pools["Pool"].Spawn("lavaParticle").GetComponent<ParticleSystem>();
                        _tile.lavaParticle.transform.parent = _tile.transform;
                        _tile.lavaParticle.transform.localPosition = Vector3.zero;

                        _tile.swf = PoolManager.Pools["Pool"].Spawn("lava").GetComponent<GAF.Core.GAFMovieClip>();
                        _tile.swf.transform.parent = _tile.transform;
                        _tile.swf.transform.localPosition = Vector3.zero;

                        break;
                }
                index++;
            }
        }

        // UpdateVisuals runs once, after every cell holds a typed tile; the exit sprites set in
        // the next pass are applied after it.
        GC.levelController.UpdateVisuals();

        // Second pass: cracks and the exit need the finished grid, since the exit's shadow test
        // reads the type of the tile to its left.
        index = 0;

        for (int y = 0; y < GC.gridHeight; y++)
        {
            for (int x = 0; x < GC.gridWidth; x++)
            {
                if (gameState.tiles[index].isCracked == true)
                {
                    GC.grid[x, y].Crack();
                }

                if (gameState.tiles[index].isExit == true)
                {
                    GC.grid[x, y].isExit = true;
                    // The exit always starts locked when a state is loaded.
                    GC.grid[x, y].isExitLocked = true;
                    GC.grid[x, y].name = "Exit " + GC.grid[x, y].x + "/" + GC.grid[x, y].y;

                    // On the deepest level the exit gets a pooled chest on the unit anchor, 90
                    // units above the row position. It is drawn one sorting step above the tile,
                    // and its chestParticle one step above the chest.
                    if (GC.depth == GC.maxDepth)
                    {
                        tk2dSprite _exit = PoolManager.Pools["Pool"].Spawn("chest").GetComponent<tk2dSprite>();
                        _exit.transform.parent = GC.unitAnchor;
                        _exit.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + 90);
                        _exit.SortingOrder = GC.grid[x, y].sprite.SortingOrder + 1;

                        _exit.transform.FindChild("chestParticle").GetComponent<SortingLayerExposed>().UpdateOrder(_exit.SortingOrder + 1);

                        // The chest sprite follows the gameMode string stored in ObscuredPrefs;
                        // any mode other than normal, expert or daily leaves the chest with the
                        // sprite it was spawned with.
                        switch (ObscuredPrefs.GetString("gameMode"))
                        {
                            case ("normal"):
                                _exit.SetSprite("tileExitFleece");
                                break;
                            case ("expert"):
                                _exit.SetSprite("tileExitApple");
                                break;
                            case ("daily"):
                                _exit.SetSprite("tileExitShield");
                                break;
                        }

                        // The chest is stored through the static GameController.Instance rather
                        // than through GC.
                        GameController.Instance.chest = _exit.gameObject;
                    }
                    else
                    {
                        GC.grid[x, y].sprite.SetSprite("tileExit");
                        // The shadowed exit sprite is used when the left neighbour is a wall or
                        // there is no left neighbour: x = 0 always gets tileExitShadow, while x =
                        // 4 gets it only if grid[3, y] is a wall.
                        if ((x - 1) >= 0)
                        {
                            if (GC.grid[x - 1, y].type == Tile.Type.wall)
                            {
                                GC.grid[x, y].sprite.SetSprite("tileExitShadow");
                            }
                        }
                        else
                        {
                            GC.grid[x, y].sprite.SetSprite("tileExitShadow");
                        }
                    }

                    // If several saved entries are exits, the last one in row-major order is the
                    // one left as the level controller's exit.
                    GC.levelController.exit = GC.grid[x, y];
                }
                index++;
            }
        }

        index = 0;

        // Third pass: every unit except bombs. Bomb entries are skipped here and placed in the
        // fourth pass, once the units that threw them exist.
        for (int y = 0; y < GC.gridHeight; y++)
        {
            for (int x = 0; x < GC.gridWidth; x++)
            {
                if (gameState.tiles[index].hasUnit == true)
                {
                    Unit.UnitType unitType = (Unit.UnitType)gameState.tiles[index].unitType;

                    switch (unitType)
                    {
                        // Shield units spawn as non-obstacle units that cannot be stunned. They
                        // get movement, stun, push and hook components, full opacity, and a
                        // sorting order two steps above their tile.
                        case Unit.UnitType.shield:
                            Unit _unit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
                            _unit.transform.parent = GC.unitAnchor;
                            _unit.sprite.SetSprite("shield");
                            _unit.canBeStunned = false;
                            _unit.isObstacle = false;
                            _unit.moveUnit = _unit.gameObject.AddComponent<MoveUnit>();
                            _unit.moveUnit.unit = _unit;
                            _unit.stunUnit = _unit.gameObject.AddComponent<StunUnit>();
                            _unit.pushUnit = _unit.gameObject.AddComponent<PushUnit>();
                            _unit.hookUnit = _unit.gameObject.AddComponent<HookUnit>();
                            _unit.hookUnit.unit = _unit;
                            _unit.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset);
                            _unit.sprite.color = new Color(_unit.sprite.color.r, _unit.sprite.color.g, _unit.sprite.color.b, 1f);
                            GC.grid[x, y].unit = _unit;
                            _unit.ID = gameState.tiles[index].unitID;
                            _unit.x = x;
                            _unit.y = y;
                            _unit.unitType = Unit.UnitType.shield;
                            _unit.sprite.SetSprite("shield");
                            _unit.isFlying = false;
                            _unit.sprite.SortingOrder = GC.grid[x, y].sprite.SortingOrder + 2;
                            _unit.name = "shield / " + _unit.ID;
                            GC.units.Add(_unit);
                            break;

                        case Unit.UnitType.bomb:
                            break;

                        case Unit.UnitType.player:
                            Unit _playerUnit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
                            // The Player component is added to a pooled Unit. Movement, stun, push
                            // and hook components are wired as for the other units before the
                            // player sprite and GAF clip are set.
                            Player _player = _playerUnit.gameObject.AddComponent<Player>();
                            _playerUnit.moveUnit = _playerUnit.gameObject.AddComponent<MoveUnit>();
                            _playerUnit.moveUnit.unit = _playerUnit;
                            _playerUnit.stunUnit = _playerUnit.gameObject.AddComponent<StunUnit>();
                            _playerUnit.pushUnit = _playerUnit.gameObject.AddComponent<PushUnit>();
                            _playerUnit.hookUnit = _playerUnit.gameObject.AddComponent<HookUnit>();
                            _playerUnit.hookUnit.unit = _playerUnit;
                            _playerUnit.unitType = Unit.UnitType.player;

                            _player.unit = _playerUnit;
                            _player.unit.animationController = _player.gameObject.AddComponent<AnimationController>();

                            _playerUnit.sprite.SetSprite("player");
                            _playerUnit.sprite.scale = new Vector3(1, 1, 1);
                            _playerUnit.sprite.color = new Color32(255, 255, 255, 255);
                            _playerUnit.SWF = PoolManager.Pools["Pool"].Spawn("player").GetComponent<GAF.Core.GAFMovieClip>();
                            _playerUnit.SWF.transform.parent = _playerUnit.transform;
                            _playerUnit.SWF.transform.localPosition = Vector3.zero;
                            _playerUnit.SWF.transform.localScale = Vector3.one;

                            _player.transform.parent = GC.unitAnchor;
                            _player.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset);

                            GC.grid[x, y].unit = _playerUnit;
                            _playerUnit.ID = gameState.tiles[index].unitID;
                            _playerUnit.x = x;
                            _playerUnit.y = y;
                            _playerUnit.name = "Player / " + _playerUnit.ID;
                            GC.player = _playerUnit;
                            // Shield state comes from playerData, not from the tile entry; without
                            // a shield, the dash button is switched on and the button UI is
                            // refreshed and toggled.
                            _playerUnit.hasShield = gameState.playerData.hasShield;
                            if (!_playerUnit.hasShield)
                            {
                                GC.uiController.ToggleDashButton(true);
                                GC.uiController.UpdateButtonUI();
                                GC.uiController.ToggleActiveButton();
                            }
                            // The idle animation runs through this component's StartCoroutine with
                            // 99 as its second argument, whereas each enemy gets a random value
                            // from 0 to 19.
                            StartCoroutine(_playerUnit.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));

                            // Every renderer under the player's clip sorts two steps above the
                            // tile at the player's position, and every nested GAF clip is reset to
                            // opaque white with a zero offset.
                            Renderer[] swfRenderersPlayer = _playerUnit.SWF.GetComponentsInChildren<Renderer>();
                            foreach (Renderer renderer in swfRenderersPlayer)
                            {
                                renderer.sortingOrder = GC.grid[_playerUnit.x, _playerUnit.y].sprite.SortingOrder + 2;
                            }

                            GAF.Core.GAFMovieClip[] clipRenderersPlayer = _playerUnit.SWF.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
                            foreach (GAF.Core.GAFMovieClip clip in clipRenderersPlayer)
                            {
                                clip.setColorAndOffset(new Color(1, 1, 1, 1), Vector4.zero);
                            }

                            GC.units.Add(_playerUnit);
                            break;

                        // Any unit type other than shield, bomb and player is built as an enemy.
                        // It gets movement, stun, push and hook components plus AI, and its sprite
                        // is named after the enum value through ToString.
                        default: // ENEMIES
                            Unit _enemyUnit = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
                            _enemyUnit.unitType = (Unit.UnitType)gameState.tiles[index].unitType;
                            _enemyUnit.moveUnit = _enemyUnit.gameObject.AddComponent<MoveUnit>();
                            _enemyUnit.moveUnit.unit = _enemyUnit;
                            _enemyUnit.stunUnit = _enemyUnit.gameObject.AddComponent<StunUnit>();
                            _enemyUnit.pushUnit = _enemyUnit.gameObject.AddComponent<PushUnit>();
                            _enemyUnit.hookUnit = _enemyUnit.gameObject.AddComponent<HookUnit>();
                            _enemyUnit.hookUnit.unit = _enemyUnit;
                            _enemyUnit.isEnemy = true;
                            _enemyUnit.gameObject.AddComponent<AI>();

                            _enemyUnit.sprite.SetSprite(_enemyUnit.unitType.ToString());
                            _enemyUnit.sprite.scale = new Vector3(1, 1, 1);
                            _enemyUnit.sprite.color = new Color32(255, 255, 255, 255);
                            _enemyUnit.transform.localScale = Vector3.one;

                            // The inner switch re-assigns the same type, then adds that type's
                            // behaviour and animation clip. Melee units and blockers both use
                            // StabBehavior, blockers also get canBlock, bombers get canThrowBomb,
                            // and flyers are marked flying and teleport.
                            switch (_enemyUnit.unitType)
                            {
                                case Unit.UnitType.enemyMelee:
                                    _enemyUnit.unitType = Unit.UnitType.enemyMelee;
                                    _enemyUnit.gameObject.AddComponent<StabBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                                case Unit.UnitType.enemyArcher:
                                    _enemyUnit.unitType = Unit.UnitType.enemyArcher;
                                    _enemyUnit.gameObject.AddComponent<ShootBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                                case Unit.UnitType.enemyRam:
                                    _enemyUnit.unitType = Unit.UnitType.enemyRam;
                                    _enemyUnit.gameObject.AddComponent<RamBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                                case Unit.UnitType.enemyBomb:
                                    _enemyUnit.unitType = Unit.UnitType.enemyBomb;
                                    // canThrowBomb is set to true here; the fourth pass turns it
                                    // off again for any bomber whose thrown bomb is on the board.
                                    _enemyUnit.canThrowBomb = true;
                                    _enemyUnit.gameObject.AddComponent<ThrowBombBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                                case Unit.UnitType.enemyFlying:
                                    _enemyUnit.unitType = Unit.UnitType.enemyFlying;
                                    _enemyUnit.isFlying = true;
                                    _enemyUnit.canFly = true;
                                    _enemyUnit.gameObject.AddComponent<TeleportBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                                case Unit.UnitType.enemyHook:
                                    _enemyUnit.unitType = Unit.UnitType.enemyHook;
                                    _enemyUnit.gameObject.AddComponent<HookBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                                case Unit.UnitType.enemyBlocker:
                                    _enemyUnit.unitType = Unit.UnitType.enemyBlocker;
                                    _enemyUnit.canBlock = true;
                                    _enemyUnit.gameObject.AddComponent<StabBehavior>();
                                    _enemyUnit.SWF = PoolManager.Pools["Pool"].Spawn("blockerAnim").GetComponent<GAF.Core.GAFMovieClip>();

                                    break;
                            }
                            _enemyUnit.SWF.transform.parent = _enemyUnit.transform;
                            _enemyUnit.SWF.transform.localPosition = Vector3.zero;
                            _enemyUnit.SWF.transform.localScale = Vector3.one;

                            _enemyUnit.animationController = _enemyUnit.gameObject.AddComponent<AnimationController>();
                            // The second argument is drawn separately for each enemy from 0 to 19,
                            // since integer Random.Range excludes 20.
                            StartCoroutine(_enemyUnit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, Random.Range(0, 20)));

                            _enemyUnit.transform.parent = GC.unitAnchor;
                            _enemyUnit.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset);
                            GC.grid[x, y].unit = _enemyUnit;
                            _enemyUnit.ID = gameState.tiles[index].unitID;
                            _enemyUnit.x = x;
                            _enemyUnit.y = y;
                            _enemyUnit.canThink = true;

                            // The enemy sprite and every renderer under its clip sort two steps
                            // above the tile, the same as shields and the player.
                            _enemyUnit.sprite.SortingOrder = GC.grid[x, y].sprite.SortingOrder + 2;

                            if (_enemyUnit.SWF)
                            {
                                Renderer[] swfRenderers = _enemyUnit.SWF.GetComponentsInChildren<Renderer>();
                                foreach (Renderer renderer in swfRenderers)
                                {
                                    renderer.sortingOrder = GC.grid[x, y].sprite.SortingOrder + 2;
                                }
                            }

                            // The name combines the enum name and the saved unit ID, for example
                            // "enemyMelee / 12".
                            _enemyUnit.name = _enemyUnit.unitType + " / " + _enemyUnit.ID;
                            GC.units.Add(_enemyUnit);
                            break;
                    }
                }
                index++;
            }
        }

        index = 0;

        // Fourth pass: only bomb entries are handled. They run after every other unit is on the
        // grid, because each bomb needs its thrower.
        for (int y = 0; y < GC.gridHeight; y++)
        {
            for (int x = 0; x < GC.gridWidth; x++)
            {
                if (gameState.tiles[index].hasUnit == true)
                {
                    Unit.UnitType unitType = (Unit.UnitType)gameState.tiles[index].unitType;

                    switch (unitType)
                    {
                        case Unit.UnitType.bomb:
                            Unit _thrownBomb = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
                            _thrownBomb.transform.parent = GC.unitAnchor;
                            // The bomb starts with the bomb0 sprite, is fully opaque at unit
                            // scale, and has a burn particle parented at its origin.
                            _thrownBomb.transform.localPosition = new Vector3(GC.gridXPos[x], GC.gridYPos[y] + GC.unitTileOffset);

                            _thrownBomb.sprite.SetSprite("bomb0");
                            _thrownBomb.sprite.color = new Color(1, 1, 1, 1);
                            _thrownBomb.sprite.scale = new Vector3(1, 1, 1);
                            _thrownBomb.bombBurnParticle = PoolManager.Pools["Pool"].Spawn("bombBurnParticle").GetComponent<ParticleSystem>();
                            _thrownBomb.bombBurnParticle.transform.parent = _thrownBomb.transform;
                            _thrownBomb.bombBurnParticle.transform.localPosition = Vector3.zero;

                            GC.grid[x, y].unit = _thrownBomb;
                            _thrownBomb.ID = gameState.tiles[index].unitID;
                            _thrownBomb.x = x;
                            _thrownBomb.y = y;
                            _thrownBomb.canBeStunned = false;
                            _thrownBomb.isObstacle = false;
                            _thrownBomb.name = "Bomb / " + _thrownBomb.ID;
                            _thrownBomb.sprite.SortingOrder = GC.grid[x, y].sprite.SortingOrder + 2;
                            _thrownBomb.moveUnit = _thrownBomb.gameObject.AddComponent<MoveUnit>();
                            _thrownBomb.moveUnit.unit = _thrownBomb;
                            _thrownBomb.stunUnit = _thrownBomb.gameObject.AddComponent<StunUnit>();
                            _thrownBomb.pushUnit = _thrownBomb.gameObject.AddComponent<PushUnit>();
                            _thrownBomb.hookUnit = _thrownBomb.gameObject.AddComponent<HookUnit>();
                            _thrownBomb.hookUnit.unit = _thrownBomb;
                            _thrownBomb.unitType = Unit.UnitType.bomb;
                            var b = _thrownBomb.gameObject.AddComponent<Bomb>();
                            // The thrower is looked up in GC.grid at the saved bombThrownByX/Y
                            // cell, which the third pass has already filled; that cell must hold a
                            // unit. The link is set both ways, as bomb.thrownByUnit and
                            // thrower.bombThrown, and the thrower loses canThrowBomb.
                            b.thrownByUnit = GC.grid[gameState.tiles[index].bombThrownByX, gameState.tiles[index].bombThrownByY].unit;
                            GC.grid[gameState.tiles[index].bombThrownByX, gameState.tiles[index].bombThrownByY].unit.bombThrown = _thrownBomb;
                            b.thrownByUnit.canThrowBomb = false;
                            b.unit = _thrownBomb;
                            // The saved timer is restored; a timer of 1 switches to the bomb1
                            // sprite, and any other value keeps bomb0.
                            b.bombTimer = gameState.tiles[index].bombUnitTimer;
                            if (b.bombTimer == 1)
                            {
                                _thrownBomb.sprite.SetSprite("bomb1");
                            }
                            // Bombs are collected in GC.bombsAdded, not in GC.units.
                            GC.bombsAdded.Add(_thrownBomb);
                            break;
                    }
                }
                index++;
            }
        }

        // Because "empty" is the default, only a call carrying real retry data forces hasRetried
        // to true, overriding the value copied from the save.
        if (retryJson != "empty")
        {
            GC.hasRetried = true;
        }

        // The next turn runs as a coroutine on GC, so it runs under the controller rather than
        // under this component.
        GC.StartCoroutine(GC.CoNextTurn());
    }
}
