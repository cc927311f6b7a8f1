/*
 * Holds the state of one hex cell on the board: its terrain, owner, unit count, castle or fort,
 * fog and up to six neighbours. Setting TerrainType builds the visible tile and looks up the child
 * objects that the Units setter, selection, labels and banner then drive. Label and banner state
 * is refreshed through handlers that Awake subscribes to the battlefield and game-logic events,
 * and GameLogic's rules decide the label for each neighbour. TakeAction plays a move animation and
 * hands the result to GameLogic, then updates the battlefield selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Cell : MonoBehaviour
{
    [HideInInspector]
    public bool IsCastle;
    [HideInInspector]
    public bool IsFort;
    [HideInInspector]
    public bool IsFoggy;
    [HideInInspector]
    bool isSelected;
    [HideInInspector]
    public TargetType TargetType = TargetType.NONE;
    [HideInInspector]
    public Army OccupyingArmy = Army.NONE;

    [HideInInspector]
    int units;

    public int Units
    {
        get
        {
            return units;
        }
        set
        {
            units = value;

            // A castle cell never shows the army model, even with units, because the castle shows
            // them. Zero units always hides it.
            if (units != 0)
            {
                armyObject.SetActive(!IsCastle);
            }
            else
            {
                armyObject.SetActive(false);
            }

            // Only a visible army or a castle gets the new count and a banner check. This relies
            // on armyObject being set, so TerrainType must be assigned first.
            if (armyObject.activeSelf || IsCastle)
            {
                BroadcastMessage("SetUnits", value);
                checkBannerAnimation();
            }
        }
    }



    [HideInInspector]
    public GameObject selectionObject;
    [HideInInspector]
    public GameObject armyObject;

    public GameObject fortPrefab;

    [HideInInspector]
    public TargetTypeLabel targetTypeLabel;

    public SuccessScoreController attackScoreText;

    bool isActionable = false;

    public bool IsActionable {
        get
        {
            // Non-plain cells are never actionable, whatever the stored flag says.
            return terrainType == TerrainType.PLAIN && isActionable;
        }
        set
        {
            isActionable = value;
        }
    }

    public GameObject tile;
    public HexCoordinates coordinates;

    public GameObject castleObject;

    public float AIScore;

    [SerializeField]
    [HideInInspector]
    Cell[] neighbors = new Cell[6];

    [HideInInspector]
    TerrainType terrainType = TerrainType.NOT_SET;

    public Dictionary<Army, int> distancesToCastles = new Dictionary<Army, int>();

    [HideInInspector]
    Banner banner;

    public GameObject PlainTile;
    public GameObject MountainTile;
    public GameObject WaterTile;

    public TerrainType TerrainType
    {
        get
        {
            return terrainType;
        }
        set
        {
            // Each assignment instantiates a new tile. Only the plain branch, which also serves
            // unknown values, looks up the selection, army, label, banner and score children, so
            // those stay unset on mountain and water cells.
            terrainType = value;
            tile = null;
            switch (terrainType)
            {
                case TerrainType.PLAIN:
                default:
                    tile = Instantiate(PlainTile);
                    tile.name = "Plain";
                    selectionObject = tile.transform.Find("Selection").gameObject;
                    armyObject = tile.transform.Find("Army").gameObject;
                    targetTypeLabel = tile.transform.Find("TargetLabel").GetComponent<TargetTypeLabel>();
                    banner = tile.transform.Find("Army/Banner").GetComponent<Banner>();
                    attackScoreText = tile.transform.Find("TargetLabel/AttackScore").GetComponent<SuccessScoreController>();
                    break;
                case TerrainType.MOUNTAIN:
                    tile = Instantiate(MountainTile);
                    tile.name = "Mountain";
                    break;
                case TerrainType.WATER:
                    tile = Instantiate(WaterTile);
                    tile.name = "Water";
                    break;
            }
            tile.transform.SetParent(this.transform);
            tile.transform.localPosition = Vector3.zero;
            // Rebinding makes the Animator pick up the newly parented tile hierarchy.
            GetComponent<Animator>().Rebind();             
        }
    }

    public void Awake()
    {
        neighbors = new Cell[6];

        // BattleField.Instance and GameLogic.Instance must already be set when this runs.
        // OnDestroy removes the same handlers so that no events reach a destroyed cell.
        BattleField.Instance.OnCellSelected += RefreshLabel;
        GameLogic.Instance.OnNewTurn += RefreshLabel;
        GameLogic.Instance.OnReinforcementPlaced += RefreshLabel;
    }

    void OnDestroy()
    {
        BattleField.Instance.OnCellSelected -= RefreshLabel;
        GameLogic.Instance.OnNewTurn -= RefreshLabel;
        GameLogic.Instance.OnReinforcementPlaced -= RefreshLabel;
    }

    public void RefreshLabel(object sender, EventArgs e)
    {
        if (targetTypeLabel != null)
        {
            switch (GameLogic.Instance.CurrentTurn)
            {
                // During reinforcements, a player cell with reinforcements left offers a fort
                // first, then a reinforcement if it has fewer than five units. Full cells and all
                // other cells show no action.
                case GameLogic.Turn.REINFORCEMENTS:
                    if (OccupyingArmy == Army.PLAYER && GameLogic.Instance.Reinforcements > 0)
                    {
                        if (GameLogic.CanMakeFort(this))
                        {
                            targetTypeLabel.refresh(TargetType.BUILD_FORT);
                        }
                        else if (Units < 5)
                        {
                            targetTypeLabel.refresh(TargetType.REINFORCE);
                        }
                        else
                        {
                            targetTypeLabel.refresh(TargetType.NONE);
                        }
                    }
                    else
                    {
                        targetTypeLabel.refresh(TargetType.NONE);
                    }
                    break;
                case GameLogic.Turn.ENEMY_MOVE:
                    targetTypeLabel.refresh(TargetType.NONE);
                    break;
                case GameLogic.Turn.PLAYER_MOVE:
                    // In the player's move the label shows the target type stored through
                    // setTargetType.
                    targetTypeLabel.refresh(TargetType);
                    break;
            }
        }

        checkBannerAnimation();
    }

    private void checkBannerAnimation()
    {
        // Only player cells animate their banner: it is raised when the cell can move and it is
        // the player's move turn.
        if (OccupyingArmy == Army.PLAYER)
        {
            banner.UnitsReady(canMakeAMove() && GameLogic.Instance.CurrentTurn == GameLogic.Turn.PLAYER_MOVE);
        }
    }

    public void setSelected(bool selected)
    {
        isSelected = selected;
        selectionObject.SetActive(isSelected);
    }

    public void setTargetType(TargetType target)
    {
        this.TargetType = target;
    }

    public void makeFort()
    {
        var fort = Instantiate(fortPrefab);
        fort.transform.SetParent(this.transform);
        fort.transform.localPosition = Vector3.zero;
        fort.SetActive(true);

        IsFort = true;
    }

    public void makeCastle(Army newArmy)
    {
        // IsCastle is set before Units so the setter hides the army model. The castle's own banner
        // replaces the tile's banner.
        IsCastle = true;
        var castle = Instantiate(castleObject);
        castle.transform.SetParent(this.tile.transform);
        castle.transform.localPosition = Vector3.zero;
        castle.name = "Castle";
        banner = castle.transform.Find("Banner").GetComponent<Banner>();

        OccupyingArmy = newArmy;
        // A new castle starts with five units, and they are added to the army's totals.
        OccupyingArmy.totalCells++;
        Units = 5;
        OccupyingArmy.totalUnits += Units;

        // Assumes a plain tile named "Plain" has already been created by the TerrainType setter.
        this.transform.Find("Plain/Nature").gameObject.SetActive(false);
    }

    public bool hasUnitsReady()
    {
        // Reads the raw flag, not IsActionable, so terrain is not checked here. More than one unit
        // is needed because one always stays behind.
        return isActionable && OccupyingArmy == GameLogic.Instance.CurrentPlayingArmy && Units > 1;
    }

    public void SetFoggy(bool foggy)
    {
        // Fog hides the tile by moving it far away rather than deactivating it, and only when the
        // state actually changes.
        if (this.IsFoggy != foggy)
        {
            this.IsFoggy = foggy;
            tile.transform.localPosition = foggy ? new Vector3(1000,1000,1000) : Vector3.zero;
        }
    }

    bool canMakeAMove()
    {
        return hasUnitsReady() &&//As you call this function when reciving turn == player_move evt, we should directly know if we  are  able to move
            (ListNeighbors(TargetType.NONE).Count()!= Neighbors.Count());
    }

    public Cell GetNeighbor(HexDirection direction)
    {
        return neighbors[(int)direction];
    }

    public void SetNeighbor(HexDirection direction, Cell cell)
    {
        // The link is made in both directions, so cell must not be null.
        neighbors[(int)direction] = cell;
        cell.neighbors[(int)direction.Opposite()] = this;
    }

    public bool isNeighbour(Cell otherCell)
    {
        bool result = false;
        foreach (var cell in Neighbors)
        {
            if (cell == otherCell)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public void DestroyArmy()
    {
        OccupyingArmy = Army.NONE;
        Units = 0;
        GetComponent<TeamColorManager>().refresh();
    }

    public void TakeAction(Cell targetCell, TargetType targetType)
    {
        // The lambda passed to Setup holds the move's game effect and the follow-up selection.
        TargetAnimation animation = this.gameObject.AddComponent<TargetAnimation>();
        animation.Setup(this, targetCell, () => {
            if (targetType == TargetType.OCCUPY)
            {
                GameLogic.Occupy(this, targetCell);

                // A target left with one unit cannot act further, so selection is dropped.
                // Otherwise the target becomes selected so the move can continue.
                if (targetCell.Units == 1)
                {
                    BattleField.Instance.CancelSelection(true);
                }
                else
                {
                    BattleField.Instance.Select(targetCell);
                }
            }
            else if (targetType == TargetType.TRANSFER)
            {
                GameLogic.transferUnitsFrom(this, targetCell);

                BattleField.Instance.CancelSelection(true);
            }
            else if (targetType == TargetType.ATTACK)
            {
                // Attack returns true only when the cell was taken and holds more than one unit,
                // so only then does the selection follow the army.
                bool success = GameLogic.Attack(this, targetCell);

                if (success)
                {
                    BattleField.Instance.Select(targetCell);
                }
                else
                {
                    BattleField.Instance.CancelSelection(true);
                }
            }

            // Runs after every action type to recompute what the player can still do.
            BattleField.Instance.CheckForPossiblePlayerMoves();
        });
    }

    public void AnimateReinforcements()
    {
        GetComponent<Animator>().SetTrigger("AnimateReinforcements");
    }

    public void StartSmoke()
    {
        GameObject smoke = this.transform.Find("Plain/Army/Banner/Smoke").gameObject;
        // Turning the object off first makes re-enabling it restart the effect even if it was
        // still active.
        smoke.SetActive(false);
        smoke.SetActive(true);
    }

    public void StartCastleSmoke()
    {
        GameObject smoke = this.transform.Find("Plain/Castle/Smoke1").gameObject;
        smoke.SetActive(false);
        smoke.SetActive(true);

        smoke = this.transform.Find("Plain/Castle/Smoke2").gameObject;
        smoke.SetActive(false);
        smoke.SetActive(true);
    }

    public void SetAttackScore(float score)
    {
        if (attackScoreText != null)
        {
            attackScoreText.SetAttackScore(score);
        }
    }

    public Cell RandomNeighbor(TargetType targetType = TargetType.NONE)
    {
        List<Cell> availableNeighbors = new List<Cell>();
        foreach (Cell neighbor in Neighbors)
        {
            // NONE means no filter, so passing it returns any neighbour, not only neighbours whose
            // type is NONE. The result is null when nothing matches.
            if (targetType == TargetType.NONE || GameLogic.getTargetType(this, neighbor) == targetType)
                availableNeighbors.Add(neighbor);
        }

        Cell targetNeighbor = null;

        if (availableNeighbors.Count > 0)
            targetNeighbor = availableNeighbors[UnityEngine.Random.Range(0, availableNeighbors.Count)];

        return targetNeighbor;
    }

    public IEnumerable<Cell> ListNeighbors(TargetType targetType)
    {
        // Lazily yields neighbours whose type matches exactly, NONE included.
        foreach (Cell neighbor in Neighbors)
        {
            if (GameLogic.getTargetType(this, neighbor) == targetType)
                yield return neighbor;
        }
    }

    public IEnumerable<Cell> Neighbors
    {
        get
        {
            foreach (Cell neighbor in neighbors)
            {
                // Edge cells have empty direction slots, which are skipped.
                if (neighbor != null)
                {
                    yield return neighbor;
                }
            }
        }
    }
    public IEnumerable<Cell> RandomNeighbors
    {
        get
        {
            // Sorts a copy with a comparer returning -1, 0 or 1 at random, so the stored direction
            // order is unchanged and each enumeration may come out in a different order.
            List<Cell> randomNeighbors = new List<Cell>(neighbors);

            randomNeighbors.Sort((x, y) => UnityEngine.Random.Range(-1, 2));

            foreach (Cell neighbor in randomNeighbors)
            {
                if (neighbor != null)
                {
                    yield return neighbor;
                }
            }
        }
    }
}
