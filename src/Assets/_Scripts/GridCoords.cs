using System;

// A cell of the level grid; cell (x, y) spans world units x..x+1, y..y+1.
[Serializable]
public struct GridCoords
{
	public int x;
	public int y;

	public GridCoords(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static bool operator ==(GridCoords a, GridCoords b) { return a.x == b.x && a.y == b.y; }
	public static bool operator !=(GridCoords a, GridCoords b) { return !(a == b); }

	public override bool Equals(object obj) { return obj is GridCoords && (GridCoords)obj == this; }
	public override int GetHashCode() { return x * 397 ^ y; }
	public override string ToString() { return x + "," + y; }

	public FVector2 Center()
	{
		return new FVector2((FixedPoint)x + 0.5f, (FixedPoint)y + 0.5f);
	}
}
