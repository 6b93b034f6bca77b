/*
 * Specialises the SpatialAStar grid path search by supplying its estimate and its step cost. The
 * base class is built from a grid of path nodes. It calls Heuristic to estimate the remaining cost
 * toward the goal and NeighborDistance to price each step between adjacent nodes.
 */
using System;
using SettlersEngine;

public class MySolver<TPathNode, TUserContext> : SpatialAStar<TPathNode, TUserContext> where TPathNode : IPathNode<TUserContext> {
    public MySolver(TPathNode[,] inGrid) : base(inGrid) {
        
    }
    protected override double Heuristic(PathNode inStart, PathNode inEnd) {

		//Euclidean -> 0
		//EuclideanSqr -> 1
		//Diagonal -> 2
		//DiagonalLength -> 3
		//Manhattan -> 4

		int method = 2;

        int dx = Math.Abs(inStart.X - inEnd.X);
        int dy = Math.Abs(inStart.Y - inEnd.Y);

		if (method == 0) {
			return Math.Sqrt(dx * dx + dy * dy); 
		} 
		else if (method == 1) {
			return dx * dx + dy * dy;
		}
		else if (method == 2) {
			// The method variable is fixed at 2, so this branch gives the estimate: dx = 3 and dy
			// = 5 return 3.
			return Math.Min(dx, dy); 
		}
		else if (method == 3) {
			return dx * dy + (dx + dy);
		}
		else if (method == 4) {
			return Math.Abs(inStart.X - inEnd.X) + Math.Abs(inStart.Y - inEnd.Y);
		}

		return Math.Abs(inStart.X - inEnd.X) + Math.Abs(inStart.Y - inEnd.Y);
    }

	/// <summary>
	/// Step cost is the Manhattan distance, so a straight step between neighbours costs 1.
	/// </summary>
	protected override double NeighborDistance(SpatialAStar<TPathNode, TUserContext>.PathNode inStart, SpatialAStar<TPathNode, TUserContext>.PathNode inEnd) {
		return Math.Abs(inStart.X - inEnd.X) + Math.Abs(inStart.Y - inEnd.Y);
	}
}
