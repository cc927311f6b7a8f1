/*
 * Runs the turn cycle and the static game rules for moves, combat, reinforcements and forts.
 * startTurn cycles REINFORCEMENTS, PLAYER_MOVE and ENEMY_MOVE. Because Start sets REINFORCEMENTS
 * before calling it, play opens with the player's move in round 1, then the enemies, then
 * reinforcements starting round 2. Enemy turns run as a coroutine that waits for each undefeated
 * AI army in turn and then calls startTurn again. The rule methods change cell units and owners
 * and keep each Army's totalCells and totalUnits in step. Combat can end an army and trigger
 * checkEndGame, whose GameEnded flag stops the cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class GameLogic : MonoBehaviour
{
    public enum Turn
    {
        REINFORCEMENTS,
        PLAYER_MOVE,
        ENEMY_MOVE
    }

    BattleField battleField;

    [HideInInspector]
    public Turn CurrentTurn {
        get
        {
            return currentTurn;
        }
    }

    Turn currentTurn;

    [HideInInspector]
    public int Reinforcements = 0;

    [HideInInspector]
    public int CurrentRound = 1;

    [HideInInspector]
    public bool GameEnded = false;
    [HideInInspector]
    public bool GameWon = false;

    public static GameLogic Instance;

    public Army CurrentPlayingArmy;

    public EventHandler OnNewTurn;
    public EventHandler OnReinforcementPlaced;

    public void Awake()
    {
        // Other components read Instance from their Awake, so it is set here rather than in Start.
        Instance = this;
    }

    public void Start()
    {
        // Seeds Unity's random generator from the clock so maps and dice differ between runs. The
        // tick count is truncated to int.
        UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
        battleField = GameObject.Find("BattleField").GetComponent<BattleField>();
        currentTurn = Turn.REINFORCEMENTS;
        CurrentRound = 1;
        GameEnded = false;
        GameWon = false;
        startTurn();
    }

    public void startTurn()
    {
        // The selection is cleared even when the game has ended, before the early return.
        battleField.CancelSelection(true);

        if (GameEnded)
            return;
        

        // Advances the turn cyclically, so after ENEMY_MOVE (2) comes REINFORCEMENTS (0).
        currentTurn = (Turn)( (((int)currentTurn) + 1) % 3 );

        if (currentTurn == Turn.REINFORCEMENTS)
        {
            CurrentRound += 1;
            Analytics.CustomEvent("game_newRound", new Dictionary<string, object>{
                {"round",CurrentRound },
                {"settingsFx",SoundController.Instance.FX_ON },
                {"settingsMusic",SoundController.Instance.MUSIC_ON },
                {"level", GameValues.Instance.difficulty },
                {"mapSize", GameValues.Instance.mapSize },
                {"enemies", GameValues.Instance.enemies },
                {"AISpeed", GameValues.Instance.AISpeed },
                {"followAction", InputControls.Instance.FOLLOW_ACTION }
            });
        }


        switch (currentTurn)
        {
            case Turn.REINFORCEMENTS:
                CurrentPlayingArmy = Army.PLAYER;
                if (InputControls.Instance.FOLLOW_ACTION)
                {
                    InputControls.Instance.CenterCameraOnPlayerCastle();
                }

                // No cell can act during reinforcements. Only placing reinforcements is possible.
                foreach (var cell in battleField.Cells)
                {
                    cell.IsActionable = false;
                }

                // Computing the count also starts the player's reinforcement animation.
                Reinforcements = GameLogic.GetReinforcements(Army.PLAYER);
				battleField.CheckForPossiblePlayerMoves();
                break;
            case Turn.PLAYER_MOVE:
                CurrentPlayingArmy = Army.PLAYER;
                foreach (var cell in battleField.Cells)
                {
                    cell.IsActionable = true;
                }

                // In the first round the player's castle is preselected.
                if (CurrentRound == 1)
                {
                    battleField.Select(Army.PLAYER.Castle);
                }

                battleField.CheckForPossiblePlayerMoves();

                break;
            case Turn.ENEMY_MOVE:
                StartCoroutine(enemyMove());
                break;
        }

        // Raised for every turn, so cells refresh their labels and banners.
        OnNewTurn(this, null);
    }

    private IEnumerator enemyMove()
    {
        // Armies go one at a time. OnNewTurn is raised per army so views reflect the current army,
        // and every cell is made actionable again before its AI plays.
        foreach (var army in Army.Enemies)
        {
            if (army.IsDefeated)
                continue;
            
            CurrentPlayingArmy = army;

            OnNewTurn(this, null);

            foreach (var cell in battleField.Cells)
            {
                cell.IsActionable = true;
            }

            // Waits for this army's AI turn to finish before moving on to the next army.
            yield return army.AI.StartTurn();
        }
        
        // Once all enemies have moved, the cycle continues into REINFORCEMENTS.
        startTurn();
    }

    public static int GetReinforcements(Army army)
    {
        // The land is the set of cells the BFS reaches from the castle. Example: 10 cells give 10
        // / 3 = 3 reinforcements, while 2 cells give the minimum of 1.
        var land = GraphEngine.BFS(army.Castle);
        if (army == Army.PLAYER)
        {
            Instance.StartCoroutine(Instance.animateReinforcements(land, army.Castle));
        }
        return Mathf.Max(land.Count / 3, 1);
    }

    private IEnumerator animateReinforcements(List<Cell> land, Cell castle)
    {
        SortedDictionary<int, List<Cell>> distancesGroups = new SortedDictionary<int, List<Cell>>();
        foreach (Cell cell in land)
        {
            // Casts the distance to int before the integer division by 10, so 27.5 becomes 27 and
            // then 2. Cells are grouped into rings by distance.
            int distance = (int)Vector3.Distance(cell.transform.position, castle.transform.position) / 10;
            if (!distancesGroups.ContainsKey(distance))
            {
                distancesGroups.Add(distance, new List<Cell>());
            }
            distancesGroups[distance].Add(cell);
        }

        // The sorted keys play the rings from the castle outward, 0.05 s apart.
        foreach (var cells in distancesGroups.Values)
        {
            foreach (Cell cell in cells)
            {
                cell.AnimateReinforcements();
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    public static bool transferUnitsFrom(Cell sourceCell, Cell targetCell)
    {
        bool result = false;
        if (sourceCell.Units > 1)
        {
            // One unit stays on the source and the target is capped at five. Example: source 4,
            // target 3 gives min(3, 2) = 2, leaving the source with 2 and the target with 5. Army
            // totals do not change because both cells belong to the same army.
            var unitsToTransfer = Mathf.Min(sourceCell.Units - 1, 5 - targetCell.Units);
            targetCell.Units += unitsToTransfer;
            sourceCell.Units -= unitsToTransfer;
            sourceCell.IsActionable = false;
            targetCell.IsActionable = false;

            result = true;
        }

        return result;
    }

    public static bool Reinforce(Cell cell)
    {
        // Five units is the cap for a cell. The sound plays only when the cell is visible, and the
        // army total grows with the cell.
        if (cell.Units < 5)
        {
            if (!cell.IsFoggy)
            {
                SoundController.Instance.PlayUpgrade();
            }

            cell.Units++;
            cell.OccupyingArmy.totalUnits++;
            cell.BroadcastMessage("UnitsChanged", 1);
            return true;
        }

        return false;
    }

    public static bool CanMakeFort(Cell cell)
    {
        // A fort needs a full cell of five units, at least ten reinforcements available, and a
        // cell that is neither a fort nor a castle and belongs to the army now playing.
        return !cell.IsFort && !cell.IsCastle && cell.OccupyingArmy == Instance.CurrentPlayingArmy && Instance.Reinforcements >= 10 && cell.Units == 5;
    }

    public static void MakeFort(Cell cell)
    {
        if (CanMakeFort(cell))
        {
            if (!cell.IsFoggy)
            {
                SoundController.Instance.PlayUpgrade();
            }
            cell.makeFort();
        }
    }

    public static bool Occupy(Cell sourceCell, Cell targetCell)
    {
        bool result = false;
        if (sourceCell.Units > 1)
        {
            // The sound plays if either cell is visible.
            if (!sourceCell.IsFoggy || !targetCell.IsFoggy)
            {
                SoundController.Instance.PlayMovement();
            }

            if (targetCell.OccupyingArmy != Army.NONE)
            {
                targetCell.OccupyingArmy.totalCells--;
                targetCell.OccupyingArmy.totalUnits -= targetCell.Units;
                targetCell.Units = 0;
            }

            targetCell.OccupyingArmy = sourceCell.OccupyingArmy;
            targetCell.OccupyingArmy.totalCells++;
            // Same rule as a transfer: at most 5 on the target and one unit stays behind. The beaten
            // defenders were removed from the previous owner's totals and the target emptied above.
            var unitsToOccupy = Mathf.Min(sourceCell.Units - 1, 5 - targetCell.Units);
            sourceCell.Units -= unitsToOccupy;
            targetCell.Units = unitsToOccupy;
            sourceCell.IsActionable = false;
            result = true;
            targetCell.GetComponent<TeamColorManager>().refresh();
        }

        // Fog is recomputed on every call, even when no units moved.
        BattleField.Instance.ComputeFogOfWar();

        return result;
    }

    public static bool Attack(Cell sourceCell, Cell targetCell)
    {
        bool result = false;
        if (sourceCell.Units > 1)
        {
            int attackScore, defenseScore;
            float successProbability;

            // attackScore is the number of defenders killed and defenseScore the number of
            // attackers killed.
            GameLogic.ComputeAttackValues(sourceCell.Units, targetCell.Units, targetCell.IsCastle, targetCell.IsFort, out attackScore, out defenseScore, out successProbability, sourceCell.OccupyingArmy == Army.PLAYER, targetCell.OccupyingArmy == Army.PLAYER);

            // The attacker always keeps one unit. Example: source 4, target 3, attack 3, defense 1
            // gives attackersLeft 3 and defendersLeft 0, a victory in which Occupy moves min(2, 5)
            // = 2 units.
            int attackersLeft = Mathf.Max(sourceCell.Units - defenseScore, 1);
            int defendersLeft = Mathf.Max(targetCell.Units - attackScore, 0);

            // An attacker left with one unit has none to move in, so the defender then keeps at
            // least one unit and the cell is not taken.
            if (attackersLeft == 1 && defendersLeft == 0) //A fail attack takes at least 1 unit in defending cell
            {
                defendersLeft = 1;
            }

            var attackersLost = sourceCell.Units - attackersLeft;
            var defendersLost = targetCell.Units - defendersLeft;

            // The attacker's losses come off its army total here. A winning defender's losses come
            // off in the defeat branch, while a beaten defender's losses come off inside Occupy.
            sourceCell.OccupyingArmy.totalUnits -= attackersLost;
            sourceCell.Units = attackersLeft;
            sourceCell.BroadcastMessage("UnitsChanged", -attackersLost);

            if (defendersLeft == 0) //Victory can occupy
            {
                if (!sourceCell.IsFoggy || !targetCell.IsFoggy)
                {
                    SoundController.Instance.PlayBattleWin();
                }

                if (sourceCell.OccupyingArmy == Army.PLAYER)
                {
                    Score.Instance.BattleWon(defendersLost, targetCell.IsCastle);
                }

                // Taking a castle destroys the whole owning army first. Every cell of that army,
                // the castle included, becomes empty, so Occupy then finds no owner to subtract
                // from.
                if (targetCell == targetCell.OccupyingArmy.Castle)
                {
                    destroyArmy(targetCell.OccupyingArmy, sourceCell.OccupyingArmy);
                    targetCell.StartCastleSmoke();
                }

                // The target's Units still holds the defenders' old count, which Occupy subtracts
                // from their army before moving attackers in.
                Occupy(sourceCell, targetCell);

                Debug.Log("Victory! Invading with " + targetCell.Units + " units");
                // Success means the captured cell holds more than one unit and can keep moving.
                result = targetCell.Units > 1;
                targetCell.StartSmoke();
                Instance.checkEndGame();
            }
            else //Defeat
            {
                if (!sourceCell.IsFoggy || !targetCell.IsFoggy)
                {
                    SoundController.Instance.PlayBattleLost();
                }
                targetCell.OccupyingArmy.totalUnits -= defendersLost;
                targetCell.Units = defendersLeft;
                sourceCell.StartSmoke();
                targetCell.BroadcastMessage("UnitsChanged", -defendersLost);
                Debug.Log("Defeat! Attacker lost " + attackersLost + " units and defender lost " + defendersLost);
            }

            // The source is spent for this turn whether the attack won or lost.
            sourceCell.IsActionable = false;
        }

        return result;
    }

    public static void ComputeAttackValues(int sourceUnits, int targetUnits, bool targetIsCastle, bool targetIsFort,
        out int attackScore, out int defenseScore, out float successProbability,
        bool playerAttacking = false, bool playerDefending = false)
    {
        attackScore = 0;
        defenseScore = 0;
        int defenseModificator = 0;

        // A castle or a fort adds two to the defence, and a castle that is also a fort gets the
        // same two.
        if (targetIsCastle)
        {
            defenseModificator = 2; 
        }
        else if (targetIsFort)
        {
            defenseModificator = 2;
        }

        int attackModificator = 0;

        if (playerAttacking)
        {
            attackModificator += GameValues.Instance.AttackBonus;
        }

        if (playerDefending)
        {
            defenseModificator += GameValues.Instance.DefenseBonus;
        }

        int totalSourceUnits = sourceUnits + attackModificator;
        int totalTargetUnits = targetUnits + defenseModificator;

        // Example: 4 attackers against 3 defenders gives (5 * 4 - 9) / 20 = 0.55.
        successProbability = (float)((totalSourceUnits + 1) * (totalTargetUnits + 1) - (totalTargetUnits * 3)) / ((totalSourceUnits + 1) * (totalTargetUnits + 1));
        // Each score is drawn from 0 up to its side's total inclusive. The draws repeat until at
        // least one side scores, so every battle costs someone units.
        while (attackScore == 0 && defenseScore == 0)
        {
            attackScore = Mathf.Max(UnityEngine.Random.Range(0, totalSourceUnits + 1), 0);
            defenseScore = Mathf.Max(UnityEngine.Random.Range(0, totalTargetUnits + 1), 0);
        }
        
        Debug.Log($"Attack values: {attackScore}/{totalSourceUnits} ({sourceUnits} + {attackModificator}) vs {defenseScore}/{totalTargetUnits} ({targetUnits} + {defenseModificator}) => {successProbability * 100}%");
	}

    public static float GetAttackSuccessRate(Cell sourceCell, Cell targetCell)
    {
        float successProbability;
        int attackScore, defenseScore;

        // Only the probability is used, but the call still draws scores, which advances Unity's
        // random state, and it writes a log line.
        GameLogic.ComputeAttackValues(sourceCell.Units, targetCell.Units, targetCell.IsCastle, targetCell.IsFort, out attackScore, out defenseScore, out successProbability, sourceCell.OccupyingArmy == Army.PLAYER, targetCell.OccupyingArmy == Army.PLAYER);

        return successProbability;
    }

    public static int getSurroundingArmySize(Cell sourceCell, Army attackingArmy)
    {
        int size = 0;

        foreach (Cell cell in sourceCell.Neighbors)
        {
            // Counts what the neighbouring cells of one army could move, leaving one unit on each.
            // Example: ready neighbours with 3 and 5 units give 2 + 4 = 6.
            if (cell.OccupyingArmy == attackingArmy && cell.hasUnitsReady())
            {
                size += cell.Units - 1;
            }
        }

        return size;
    }       

    public static TargetType getTargetType(Cell sourceCell, Cell targetCell)
    {
        TargetType targetType = TargetType.NONE;

        // The target must be plain and adjacent, and the source must be owned.
        if (sourceCell != null && sourceCell.OccupyingArmy != Army.NONE &&
            targetCell.TerrainType == TerrainType.PLAIN && sourceCell.isNeighbour(targetCell))
        {
            // TRANSFER is tested first. An own neighbour that is full or not actionable falls
            // through every branch and stays NONE.
            if (sourceCell.OccupyingArmy == targetCell.OccupyingArmy && targetCell.IsActionable && targetCell.Units < 5)
            {
                targetType = TargetType.TRANSFER;
            }
            else if (targetCell.OccupyingArmy == Army.NONE)
            {
                targetType = TargetType.OCCUPY;
            }
            else if (targetCell.OccupyingArmy != sourceCell.OccupyingArmy)
            {
                targetType = TargetType.ATTACK;
            }

        }
        return targetType;
    }

    public static void destroyArmy(Army losingArmy, Army winningArmy)
    {
        var army = GraphEngine.GetAllCells(losingArmy, BattleField.Instance.cellsArray);
        foreach (Cell cell in army)
        {
            cell.DestroyArmy();
        }
        losingArmy.totalCells = 0;
        losingArmy.totalUnits = 0;

        // The winner gets every empty plain cell within two steps of the fallen castle, with one
        // unit each, since the loser's cells were all emptied just before.
        foreach (var neighbor in losingArmy.Castle.Neighbors)
        {
            occupyCastleNeighbor(neighbor, winningArmy);
            foreach (Cell castleNeighbor in neighbor.Neighbors)
            {
                occupyCastleNeighbor(castleNeighbor, winningArmy);
            }
        }

        BattleField.Instance.ComputeFogOfWar();
    }

    private static void occupyCastleNeighbor(Cell cell, Army army)
    {
        if (cell.OccupyingArmy == Army.NONE && cell.TerrainType == TerrainType.PLAIN)
        {
            cell.OccupyingArmy = army;
            army.totalCells++;
            cell.Units = 1;
            army.totalUnits++;
            cell.IsActionable = true;
            cell.GetComponent<TeamColorManager>().refresh();
        }
    }

    public void checkEndGame()
    {
        // Both flags are reset on each call and then set from the armies' current state.
        GameWon = false;
        GameEnded = false;
        if (Army.PLAYER.IsDefeated)
        {
            GameEnded = true;
            GameWon = false;
        }
        else
        {
            var enemiesLeft = new List<Army>();
            foreach (var army in Army.Enemies)
            {
                if (!army.IsDefeated)
                {
                    enemiesLeft.Add(army);
                }
            }

            if (enemiesLeft.Count == 0)
            {
                GameEnded = true;
                GameWon = true;
            }
        }

        if (GameEnded)
        {
            SoundController.Instance.PlayEndGame(GameWon);
            BattleField.Instance.EndGame();
            // Raised again so cells refresh their labels for the ended game.
            OnNewTurn(this, null);

            Analytics.CustomEvent("game_gameOver", new Dictionary<string, object>{
                { "playerWon", GameWon },
                { "round", CurrentRound },
                { "level", GameValues.Instance.difficulty },
                { "mapSize", GameValues.Instance.mapSize },
                { "enemies", GameValues.Instance.enemies }
            });

            Analytics.CustomEvent(GameWon ? "game_playerWon" : "game_playerLost", new Dictionary<string, object>{
                { "round", CurrentRound },
                { "level", GameValues.Instance.difficulty },
                { "mapSize", GameValues.Instance.mapSize },
                { "enemies", GameValues.Instance.enemies }
            });
        }
    }
}
