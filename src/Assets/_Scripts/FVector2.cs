/*
 * A 2D vector of FixedPoint components. It gives add, subtract, scale, length and distance, which
 * EnemyUnit uses to step along its path.
 */
using System;

[Serializable]
public struct FVector2
{
	public FixedPoint x;
	public FixedPoint y;

	public FVector2(FixedPoint x, FixedPoint y)
	{
		this.x = x;
		this.y = y;
	}

	public static FVector2 operator +(FVector2 a, FVector2 b) { return new FVector2(a.x + b.x, a.y + b.y); }
	public static FVector2 operator -(FVector2 a, FVector2 b) { return new FVector2(a.x - b.x, a.y - b.y); }
	/// <summary>
	/// Scaling by step/distance moves a fraction of the way to a target, as EnemyUnit.Think does.
	/// </summary>
	public static FVector2 operator *(FVector2 v, FixedPoint s) { return new FVector2(v.x * s, v.y * s); }

	/// <summary>
	/// The squares are summed in fixed point, but the root comes from FixedPoint.Sqrt, which works
	/// in floating point.
	/// </summary>
	public FixedPoint Magnitude()
	{
		return FixedPoint.Sqrt(x * x + y * y);
	}

	public static FixedPoint Distance(FVector2 a, FVector2 b)
	{
		return (a - b).Magnitude();
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
