using System.Collections.Generic;
using UnityEngine;

// Breadth-first search over the level grid from a cell to the cake (or to the goal cells given).
public class Pathing
{
	public List<GridCoords> m_path = new List<GridCoords>();		// Start to goal, in order
	public bool m_pathFound { get; private set; }

	private static readonly GridCoords[] s_neighbours = { new GridCoords(1, 0), new GridCoords(-1, 0), new GridCoords(0, 1), new GridCoords(0, -1) };

	public Pathing(GridCoords start, List<GridCoords> blocked = null, bool flying = false, List<GridCoords> goal = null)
	{
		StructureUnit cake = UnitSystem.Get().m_cakeUnit;
		if (goal == null && cake)
			goal = cake.CellsAt(cake.m_gridPosition);
		if (goal == null)
			return;

		Dictionary<GridCoords, GridCoords> cameFrom = new Dictionary<GridCoords, GridCoords>();
		Queue<GridCoords> open = new Queue<GridCoords>();
		cameFrom[start] = start;
		open.Enqueue(start);

		while (open.Count > 0)
		{
			GridCoords cell = open.Dequeue();
			if (goal.Contains(cell))
			{
				for (GridCoords c = cell; c != start; c = cameFrom[c])
					m_path.Insert(0, c);
				m_path.Insert(0, start);
				m_pathFound = true;
				return;
			}

			for (int i = 0; i < s_neighbours.Length; i++)
			{
				GridCoords next = new GridCoords(cell.x + s_neighbours[i].x, cell.y + s_neighbours[i].y);
				if (cameFrom.ContainsKey(next))
					continue;
				if (!(goal.Contains(next) && Level.Get().InGrid(next)) && !(flying ? Level.Get().InGrid(next) : IsPathable(next, blocked)))
					continue;
				cameFrom[next] = cell;
				open.Enqueue(next);
			}
		}
	}

	// In the grid and not taken by a structure that blocks pathing (nor by the extra blocked cells).
	public static bool IsPathable(GridCoords cell, List<GridCoords> blocked)
	{
		if (!Level.Get().InGrid(cell) || (blocked != null && blocked.Contains(cell)))
			return false;

		StructureUnit structure = UnitSystem.Get().StructureAtCell(cell);
		return !structure || !structure.m_blocksPathing;
	}

	public List<Vector3> Points()
	{
		List<Vector3> points = new List<Vector3>();
		for (int i = 0; i < m_path.Count; i++)
			points.Add(new Vector3(m_path[i].x + 0.5f, m_path[i].y + 0.5f, 0f));
		return points;
	}
}
