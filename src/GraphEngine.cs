using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

public static class GraphEngine
{
	/// <summary>
	/// Flood fill over neighbours owned by the same army as the source, giving the connected
	/// territory including the source itself.
	/// </summary>
	public static List<Cell> BFS(Cell source)
	{
		var q = new Queue<Cell>();
		var reachable = new List<Cell>();
		q.Enqueue(source);
		reachable.Add(source);
		while (q.Count != 0)
		{
			var v = q.Dequeue();
			foreach (var cell in v.Neighbors)
			{
				// List.Contains makes each check linear, so the fill is quadratic in the number of
				// reached cells.
				if (!reachable.Contains(cell) && cell.OccupyingArmy == source.OccupyingArmy)
				{
					reachable.Add(cell);
					q.Enqueue(cell);
				}
			}
		}
		return reachable;
	}

	public static List<Cell> GetAllCells(Army army, Cell[] cells)
	{
		var list = new List<Cell>();
		foreach (var item in cells)
			if (item.OccupyingArmy == army)
				list.Add(item);
		return list;
    }

    /// <summary>
    /// Returns the step count only; the same cell gives 0 and an unreachable target gives
    /// int.MaxValue.
    /// </summary>
    public static int ShortestPath(Cell startingCell, Cell targetCell, Cell[] cells)
    {
        List<Cell> notUsedForThisVariant;
        return GraphEngine.ShortestPath(startingCell, targetCell, cells, out notUsedForThisVariant);
    }

    public static int ShortestPath(Cell startingCell, Cell targetCell, Cell[] cells, out List<Cell> path)
    {
        if (startingCell == targetCell)
        {
            path = new List<Cell>();
            return 0;
        }

		var sw = Stopwatch.StartNew();

        var openList = new List<Cell>();

        var distances = new Dictionary<Cell, float>();
        var fromCell = new Dictionary<Cell, Cell>();

        // initialize distances to infinity, store fromCell
		foreach (var item in cells)
            if (item.TerrainType == TerrainType.PLAIN)
            {
                distances.Add(item, int.MaxValue);
                fromCell.Add(item, null);
                openList.Add(item);
            }

        distances[startingCell] = 0;

        while (openList.Count != 0)
        {
            // Re-sorting every iteration gives Dijkstra-style selection at O(n log n) per step;
            // cells still at int.MaxValue sort last.
            openList.Sort((x,y) => distances[x].CompareTo(distances[y]));

            var current = openList[0];  // node in openList having the lowest distance value
            // the rest of the open cells, the target included, cannot be reached
            if (distances[current] == int.MaxValue)
                break;

            // we're done!
            if (current == targetCell)
            {
                // build the path
                path = new List<Cell>();

                var tmp = current;
                // The path holds the target but not the start, so its count equals the number of
                // moves.
                while (tmp != startingCell && tmp != null)
                {
                    path.Add(tmp);  // add the step...
                    tmp = fromCell[tmp];    // ... and go backwards
                }
                // while loop only provides the solution in reverse order, so we have to reverse the path
                path.Reverse();

				sw.Stop();
                
                return path.Count;
            }

            // otherwise keep exploring
            openList.Remove(current);
            foreach (var item in current.Neighbors)
            {
                // calculate the possible new distance to that cell
                var cellDistance = distances[current] + 1;
                // if the cell isn't open yet (so we would be moving around in a circle) or we found a shorter path to it)
                if (distances.ContainsKey(item) && cellDistance < distances[item])
                {
                    // great, we found something, save it in the result
                    distances[item] = cellDistance;
                    fromCell[item] = current;
                }
            }               
        }

		sw.Stop();

        path = new List<Cell>();
        // Reached when the target is absent from the plain set or cut off from the start.
        return int.MaxValue;  // not reached target, so return length "∞"
    }

    static float heuristic(Cell start, Cell end)
    {
        return Vector3.Distance(start.transform.position, end.transform.position);
    }
}
