/*
 * Generate works out the side length from the chosen map size, builds a square grid of hex cells
 * with random terrain and links each cell to its neighbours. It then gives every army a castle,
 * spread as far apart as plain land allows; when that fails or the castles are not joined over
 * plain cells, the whole grid is destroyed and rebuilt. Afterwards it records every cell's step
 * distance to each castle, gives each enemy army an AI, and triangulates the hex mesh. Armies and
 * settings come from the Army and GameValues statics.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes a new battle: the cells with terrain and neighbours, a castle per army, the distances to
/// the castles, the enemies' AI and the hex mesh.
/// </summary>
public class WorldGenerator : MonoBehaviour
{
    /// <summary>
    /// The template that each new cell is instantiated from.
    /// </summary>
    public Cell cellPrefab;
    /// <summary>
    /// Set anew on every Generate call and used by the grid helpers below.
    /// </summary>
    public int size;

    public Cell[] Generate()
    {
        // SMALL 10, MEDIUM 15, LARGE 20 cells per side.
        size = 10 + 5 * (int)GameValues.Instance.mapSize;

        Cell[] cells = MakeCells();
        // Retries with a completely new grid until castle placement succeeds.
        while (!PlaceCastles(cells))
        {
            foreach (Cell cell in cells)
            {
                Destroy(cell.gameObject);
            }
            cells = MakeCells();
        }

        foreach (Army army in Army.Values)
        {
            // Distances ignore terrain, so they also count steps across mountain and water.
            foreach (var pair in Steps(army.Castle, false))
            {
                pair.Key.distancesToCastles[army] = pair.Value;
            }
        }

        foreach (Army army in Army.Enemies)
        {
            army.AI = new AI(army, GameValues.Instance.difficulty);
            army.AI.generateEnemyGraph(cells);
        }

        GetComponent<HexMesh>().Triangulate(cells);
        return cells;
    }

    Cell[] MakeCells()
    {
        Cell[] cells = new Cell[size * size];
        for (int z = 0, i = 0; z < size; z++)
        {
            for (int x = 0; x < size; x++, i++)
            {
                // Cells are stored row-major: index i equals x + z * size.
                cells[i] = MakeCell(x, z, i, cells);
            }
        }
        return cells;
    }

    Cell MakeCell(int x, int z, int i, Cell[] cells)
    {
        Cell cell = Instantiate(cellPrefab);
        cell.transform.SetParent(transform, false);
        // Odd rows are shifted right by half a cell. Columns are two inner radii apart and rows
        // 1.5 outer radii apart.
        cell.transform.localPosition = new Vector3((x + (z % 2) * 0.5f) * HexMetrics.innerRadius * 2f, 0f, z * HexMetrics.outerRadius * 1.5f);
        cell.coordinates = HexCoordinates.FromOffsetCoordinates(x, z);

        float roll = Random.value;
        // About 10% of cells become mountain, 10% water and the rest plain.
        cell.TerrainType = roll < 0.1f ? TerrainType.MOUNTAIN : roll < 0.2f ? TerrainType.WATER : TerrainType.PLAIN;

        // Links are made only toward cells already built: the west one and the row below. For size
        // 10, cell 25 (x 5, z 2, an even row) links SE to 15 and SW to 14.
        if (x > 0)
        {
            cell.SetNeighbor(HexDirection.W, cells[i - 1]);
        }
        if (z > 0)
        {
            if (z % 2 == 0)
            {
                cell.SetNeighbor(HexDirection.SE, cells[i - size]);
                if (x > 0)
                {
                    cell.SetNeighbor(HexDirection.SW, cells[i - size - 1]);
                }
            }
            else
            {
                cell.SetNeighbor(HexDirection.SW, cells[i - size]);
                if (x < size - 1)
                {
                    cell.SetNeighbor(HexDirection.SE, cells[i - size + 1]);
                }
            }
        }
        return cell;
    }

    /// <summary>
    /// Puts each army's castle on a plain cell, as far apart as the map allows; false when the
    /// castles cannot all reach each other over plain land.
    /// </summary>
    bool PlaceCastles(Cell[] cells)
    {
        List<Cell> castles = new List<Cell>();
        foreach (Army army in Army.Values)
        {
            army.totalUnits = 0;
            army.totalCells = 0;
            army.Castle = null;

            Cell castle = null;
            // The required gap starts at half the side and shrinks by one until some plain cell is
            // at least that far from every placed castle. The first army has no rivals, so any
            // plain cell qualifies for it, and a gap of at least 1 keeps castles off cells already
            // taken.
            for (int spread = size / 2; spread > 0 && castle == null; spread--)
            {
                List<Cell> candidates = new List<Cell>();
                foreach (Cell cell in cells)
                {
                    if (cell.TerrainType == TerrainType.PLAIN && castles.TrueForAll(other => Distance(cell, other) >= spread))
                    {
                        candidates.Add(cell);
                    }
                }
                if (candidates.Count > 0)
                {
                    castle = candidates[Random.Range(0, candidates.Count)];
                }
            }
            if (castle == null)
            {
                // No plain cell fits even a gap of 1.
                return false;
            }

            army.Castle = castle;
            castle.makeCastle(army);
            castles.Add(castle);
        }

        // Searches over plain cells only from the first castle; placement fails unless every
        // castle is reached.
        Dictionary<Cell, int> land = Steps(castles[0], true);
        return castles.TrueForAll(castle => land.ContainsKey(castle));
    }

    static int Distance(Cell a, Cell b)
    {
        // Cube-coordinate hex distance, half the summed axis differences; neighbouring cells give
        // 1.
        return (Mathf.Abs(a.coordinates.X - b.coordinates.X) + Mathf.Abs(a.coordinates.Y - b.coordinates.Y) + Mathf.Abs(a.coordinates.Z - b.coordinates.Z)) / 2;
    }

    /// <summary>
    /// Hex steps from the source to every cell it reaches over neighbours, over plain land only if
    /// asked.
    /// </summary>
    static Dictionary<Cell, int> Steps(Cell source, bool plainOnly)
    {
        // Breadth-first search, so each cell is first reached, and recorded, at its fewest number
        // of steps.
        Dictionary<Cell, int> steps = new Dictionary<Cell, int>();
        Queue<Cell> queue = new Queue<Cell>();
        steps[source] = 0;
        queue.Enqueue(source);
        while (queue.Count > 0)
        {
            Cell cell = queue.Dequeue();
            foreach (Cell neighbor in cell.Neighbors)
            {
                if (!steps.ContainsKey(neighbor) && (!plainOnly || neighbor.TerrainType == TerrainType.PLAIN))
                {
                    steps[neighbor] = steps[cell] + 1;
                    queue.Enqueue(neighbor);
                }
            }
        }
        return steps;
    }
}
