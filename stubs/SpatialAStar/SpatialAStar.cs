// Stand-in for SettlersEngine's SpatialAStar: A* with four-way steps over the caller's grid, using the overridable heuristic and step cost.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SettlersEngine
{
	public interface IPathNode<TUserContext>
	{
		bool IsWalkable(TUserContext inContext);
	}

	public class SpatialAStar<TPathNode, TUserContext> where TPathNode : IPathNode<TUserContext>
	{
		protected class PathNode
		{
			public TPathNode UserContext;
			public double G, H, F;
			public int X, Y;
		}

		readonly TPathNode[,] grid;

		public SpatialAStar(TPathNode[,] inGrid) { grid = inGrid; }

		protected virtual double Heuristic(PathNode inStart, PathNode inEnd)
			=> Math.Sqrt((inStart.X - inEnd.X) * (inStart.X - inEnd.X) + (inStart.Y - inEnd.Y) * (inStart.Y - inEnd.Y));

		protected virtual double NeighborDistance(PathNode inStart, PathNode inEnd)
			=> Math.Abs(inStart.X - inEnd.X) + Math.Abs(inStart.Y - inEnd.Y);

		// The path from start to end, both included, or null. The start tile's walkability is not asked.
		public LinkedList<TPathNode> Search(Vector2 inStartNode, Vector2 inEndNode, TUserContext inUserContext)
		{
			int width = grid.GetLength(0), height = grid.GetLength(1);
			var nodes = new PathNode[width, height];
			for (int x = 0; x < width; x++)
				for (int y = 0; y < height; y++)
					nodes[x, y] = new PathNode { UserContext = grid[x, y], X = x, Y = y };
			PathNode start = nodes[(int)inStartNode.x, (int)inStartNode.y];
			PathNode end = nodes[(int)inEndNode.x, (int)inEndNode.y];

			var open = new List<PathNode> { start };
			var closed = new HashSet<PathNode>();
			var cameFrom = new Dictionary<PathNode, PathNode>();
			start.H = Heuristic(start, end);
			start.F = start.H;
			int[] dx = { 0, -1, 1, 0 }, dy = { -1, 0, 0, 1 };
			while (open.Count > 0)
			{
				PathNode current = open[0];
				// Ties in F go to the node added to the open list earliest, so among equally short
				// paths the one returned may differ from the library's priority-queue search.
				foreach (PathNode n in open) if (n.F < current.F) current = n;
				if (current == end)
				{
					var path = new LinkedList<TPathNode>();
					for (PathNode n = end; n != null; n = cameFrom.TryGetValue(n, out PathNode prev) ? prev : null) path.AddFirst(n.UserContext);
					return path;
				}
				open.Remove(current);
				closed.Add(current);
				for (int i = 0; i < 4; i++)
				{
					int x = current.X + dx[i], y = current.Y + dy[i];
					if (x < 0 || y < 0 || x >= width || y >= height) continue;
					PathNode next = nodes[x, y];
					if (closed.Contains(next) || !next.UserContext.IsWalkable(inUserContext)) continue;
					double g = current.G + NeighborDistance(current, next);
					if (!open.Contains(next)) open.Add(next);
					else if (g >= next.G) continue;
					cameFrom[next] = current;
					next.G = g;
					next.H = Heuristic(next, end);
					next.F = g + next.H;
				}
			}
			return null;
		}
	}
}
