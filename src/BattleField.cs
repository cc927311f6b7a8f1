/*
 * Owns the generated hex grid and turns the player's touches into game actions. Awake publishes
 * the singleton and finds GameLogic; Start builds cellsArray with WorldGenerator and applies fog
 * of war. TouchCell routes each touch by turn: reinforcing or fort building during REINFORCEMENTS,
 * selection and moves during PLAYER_MOVE. Selecting a ready player cell marks its neighbours'
 * target types and attack odds through computeNeighbors, and playerMove later reads those marks to
 * act.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent( typeof(MeshFilter), typeof(MeshRenderer) )]
public class BattleField : MonoBehaviour
{
    [HideInInspector]
    public int mapSize;
	[HideInInspector]
	public Cell[] cellsArray;

	private Cell selectedCell;
	private GameLogic gameLogic;

	/// <summary>
	/// Set in Awake, so other components can use it from Start on.
	/// </summary>
	public static BattleField Instance;
    public EventHandler OnCellSelected;
    public EventHandler OnNoMorePlayerMoves;
    
    public GameObject genericConfirmationDialog;
    
	void Awake()
	{
		BattleField.Instance = this;
		gameLogic = GetComponent<GameLogic>();
	}

	// Use this for initialization
	void Start()
	{
		// cellsArray must exist before fog of war is computed from it.
		cellsArray = gameObject.GetComponent<WorldGenerator>().Generate();
		mapSize = gameObject.GetComponent<WorldGenerator>().size;
		ComputeFogOfWar();
	}
    
	// delegates the processing of the touched cell to the right processing
	public void TouchCell(Vector3 position)
	{
		if (!gameLogic.GameEnded)
		{
			switch (gameLogic.CurrentTurn)
			{
			case GameLogic.Turn.REINFORCEMENTS:
                Cell clickCell = getCell (position);
                // A cell that qualifies for a fort opens the confirmation dialog instead of being
                // reinforced.
                if (GameLogic.CanMakeFort (clickCell)) {
                    makeFortMove (clickCell);
                } else {
                    reinforcementsMove (clickCell);
                    checkForEndOfReinforcementsTurn (clickCell);
                }
				break;
			case GameLogic.Turn.PLAYER_MOVE:
				playerMove(getCell(position));
				break;
			case GameLogic.Turn.ENEMY_MOVE:
				break;
			}
		}
	}
    
    void checkForEndOfReinforcementsTurn(Cell lastCellReinforced)
    {
        // Running out of reinforcements ends the phase; a cell that just reached 5 units triggers
        // a check whether any move remains.
        if (gameLogic.Reinforcements == 0)
        {
            gameLogic.startTurn();
        }
        else if (lastCellReinforced.Units == 5)
        {
            CheckForPossiblePlayerMoves();
        }
    }

	private bool ShouldPlaySoundInFogOfWar() {
		return true;
	}

	private Cell getCell(Vector3 position) {
        position = transform.InverseTransformPoint(position);
		HexCoordinates coordinates = HexCoordinates.FromPosition(position);
		// Flattens hex coordinates to an array index, adding Z / 2 per row; e.g. X = 2, Z = 3,
		// mapSize = 10 gives 2 + 30 + 1 = 33.
		int index = coordinates.X + coordinates.Z * mapSize + coordinates.Z / 2;
		return cellsArray[index];
	}
	
	void reinforcementsMove(Cell newSelectedCell) {
		// Reinforcing needs a player cell below the 5-unit cap and at least one reinforcement
		// left; each placement costs one.
		if (newSelectedCell.OccupyingArmy == Army.PLAYER && 
			gameLogic.Reinforcements > 0 &&
			newSelectedCell.Units < 5) {
			GameLogic.Reinforce(newSelectedCell);
			gameLogic.Reinforcements--;
			gameLogic.OnReinforcementPlaced(BattleField.Instance, null);
		}
	}
    
    void makeFortMove(Cell targetCell)
    {
        if (genericConfirmationDialog)
        {
            GenericConfirmationDialog confDialog = genericConfirmationDialog.GetComponent<GenericConfirmationDialog>();
            confDialog.Message = "Build a fort\non this cell?";
            // The fort is built and its 10 reinforcements spent only when the player confirms;
            // then the end-of-phase check runs as for a normal reinforcement.
            confDialog.OnYes = () =>
            {
                GameLogic.MakeFort(targetCell);
                gameLogic.Reinforcements -= 10;
                gameLogic.OnReinforcementPlaced(BattleField.Instance, null);
                checkForEndOfReinforcementsTurn(targetCell);

				Analytics.CustomEvent("menu_build_fort_btn_yes");
            };
            confDialog.OnNo = () =>
            {
                Analytics.CustomEvent("menu_build_fort_btn_no");
            };
            genericConfirmationDialog.SetActive(true);
        }
    }

	void playerMove(Cell newSelectedCell) {
		// Touching the selected cell again deselects it. With a ready player cell selected, a
		// touch on a cell marked by computeNeighbors acts with that mark, and an unmarked cell
		// becomes the new selection.
		if (selectedCell == newSelectedCell) {
			CancelSelection();
		} else if (selectedCell != null && selectedCell.hasUnitsReady() && selectedCell.OccupyingArmy == Army.PLAYER) {
            switch (newSelectedCell.TargetType)
            {
                case TargetType.ATTACK:
                case TargetType.OCCUPY:
                case TargetType.TRANSFER:
                    selectedCell.TakeAction(newSelectedCell, newSelectedCell.TargetType);
                    ClearTargets();
                    break;

                case TargetType.NONE:
                    Select(newSelectedCell);
                    break;
            }
		} else {
			Select(newSelectedCell);
		}
	}
    
    public void CheckForPossiblePlayerMoves()
    {
        StartCoroutine (CheckForPossiblePlayerMovesRoutine ());
    }
    
    IEnumerator CheckForPossiblePlayerMovesRoutine()
    {
        // Runs only on the player's turn. A cell counts as a remaining move if it is below 5 units
        // while reinforcements remain, or has units ready during PLAYER_MOVE; the event fires only
        // when no cell qualifies.
        if (gameLogic.CurrentPlayingArmy == Army.PLAYER)
        {
            var cells = GraphEngine.GetAllCells(Army.PLAYER, cellsArray);
            var noMovesLeft = true;
            foreach (var cell in cells)
            {
                bool available;
                switch (gameLogic.CurrentTurn)
                {
                    case GameLogic.Turn.REINFORCEMENTS:
                        available = (cell.Units < 5 && gameLogic.Reinforcements != 0);
                        break;
                    case GameLogic.Turn.PLAYER_MOVE:
                        available = cell.hasUnitsReady();
                        break;
                    default:
                        available = false;
                        break;
                }

                if (available)
                {
                    noMovesLeft = false;
                    break;
                }
            }

            if (noMovesLeft)
            {
                OnNoMorePlayerMoves(this, null);
            }
        }
		yield return null;
    }

	public void Select(Cell cell) {
		// Only PLAIN cells can be selected. The old selection is cleared without notifying so
		// OnCellSelected fires once; the cell stays selected only in PLAYER_MOVE, and targets are
		// marked only for a ready player cell.
		if (cell.TerrainType == TerrainType.PLAIN) {
			CancelSelection(false);
			if (gameLogic.CurrentTurn == GameLogic.Turn.PLAYER_MOVE)
			{
	            selectedCell = cell;
	            selectedCell.setSelected(true);
	            if (selectedCell.OccupyingArmy == Army.PLAYER && selectedCell.hasUnitsReady())
	            {
	                computeNeighbors(selectedCell);
	            }
        	}
            OnCellSelected(this, null);
		}
	}

	public void ComputeFogOfWar() {
		// With fog enabled, every cell is fogged and then player cells and their neighbours are
		// revealed; with it disabled nothing changes.
		if (GameValues.Instance.IsFogOfWarEnabled) {
	        foreach (Cell cell in cellsArray) {
	            cell.SetFoggy(true);
			}
			foreach (Cell cell in cellsArray) {
				if (cell.OccupyingArmy == Army.PLAYER) {
					cell.SetFoggy(false);
					foreach (Cell neighbor in cell.Neighbors) {
						neighbor.SetFoggy(false);
					}
				}
			}
		}
    }

    /// <summary>
    /// Marks each existing neighbour with its target type; attack targets get the success
    /// probability as their score and others get -1, the same reset value ClearTargets uses.
    /// </summary>
    public static void computeNeighbors(Cell cell)
    {
        foreach (HexDirection direction in Enum.GetValues(typeof(HexDirection)))
        {
            var neighbor = cell.GetNeighbor(direction);
            if (neighbor != null)
            {
				TargetType targetType = GameLogic.getTargetType(cell, neighbor);
                neighbor.setTargetType(targetType);
                if (targetType == TargetType.ATTACK)
                {
					int attackScore, defenseScore;
					float successProbability;
					GameLogic.ComputeAttackValues(cell.Units, neighbor.Units, neighbor.IsCastle, neighbor.IsFort, out attackScore, out defenseScore, out successProbability, cell.OccupyingArmy == Army.PLAYER, neighbor.OccupyingArmy == Army.PLAYER);
                    neighbor.SetAttackScore(successProbability);
                }
                else
                {
                    neighbor.SetAttackScore(-1);
                }
            }
        }
    }

    public void CancelSelection(bool notify = true)
    {
        ClearTargets();
        if (selectedCell != null)
        {
            selectedCell.setSelected(false);
        }
        selectedCell = null;
        if (notify)
        {
            OnCellSelected(this, null);
        }
    }
    
    public void ClearTargets()
    {
        foreach (var cell in cellsArray)
        {
            cell.setTargetType(TargetType.NONE);
            cell.SetAttackScore(-1);
        }
    }
    
    public void EndGame()
    {
        CancelSelection();
        InputControls.Instance.ShowEndGameMenu();
    }
    
	// enumerate all the cells so it is simple to access from the outside for statistics/analytics/etc... and keep control the array cellsArray
    public IEnumerable<Cell> Cells
    {
        get
        {
            foreach (var cell in cellsArray)
            {
                yield return cell;
            }
        }
    }
}
