using SettlersEngine;

/// <summary>
/// One grid cell for the path search in AI.
/// </summary>
public class MyPathNode : IPathNode<object> {

	public int X { get; set; }
	public int Y { get; set; }
	public bool IsWall { get; set; }

	public bool IsWalkable(object inContext) {
		return !IsWall;
	}
}
