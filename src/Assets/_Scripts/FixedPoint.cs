/*
 * Ints and floats convert in implicitly, floats convert out implicitly, and ints only explicitly.
 * Arithmetic and comparisons work directly on the raw scaled value. The helpers round and convert
 * between seconds and game loops using GameConstants.C_GAME_LOOPS_PER_SECOND.
 */
using System;
using System.Globalization;

// Deterministic number for game-loop maths: a long holding 16 fraction bits.
[Serializable]
public struct FixedPoint
{
	private const int C_FRACTION_BITS = 16;
	/// <summary>
	/// C_ONE is 65536, the raw value of 1.
	/// </summary>
	private const long C_ONE = 1L << C_FRACTION_BITS;

	public long m_raw;

	private static FixedPoint FromRaw(long raw)
	{
		FixedPoint value;
		value.m_raw = raw;
		return value;
	}

	/// <summary>
	/// Example: 3 becomes raw 196608.
	/// </summary>
	public static implicit operator FixedPoint(int value) { return FromRaw((long)value << C_FRACTION_BITS); }
	/// <summary>
	/// Rounds to the nearest raw step; for example, 0.25f becomes raw 16384.
	/// </summary>
	public static implicit operator FixedPoint(float value) { return FromRaw((long)Math.Round((double)value * C_ONE)); }
	public static implicit operator float(FixedPoint value) { return (float)((double)value.m_raw / C_ONE); }
	/// <summary>
	/// Integer division truncates toward zero: raw 2.75 gives 2, and -2.75 gives -2.
	/// </summary>
	public static explicit operator int(FixedPoint value) { return (int)(value.m_raw / C_ONE); }
	public static explicit operator string(FixedPoint value) { return value.ToString(); }

	public static FixedPoint operator +(FixedPoint a, FixedPoint b) { return FromRaw(a.m_raw + b.m_raw); }
	public static FixedPoint operator -(FixedPoint a, FixedPoint b) { return FromRaw(a.m_raw - b.m_raw); }
	public static FixedPoint operator -(FixedPoint a) { return FromRaw(-a.m_raw); }
	/// <summary>
	/// The raw product has 32 fraction bits, and the shift restores 16. Example: 1.5*2 is
	/// 98304*131072&gt;&gt;16 = 196608, which is 3. The product must fit in a long. For negative
	/// results the arithmetic shift rounds toward negative infinity.
	/// </summary>
	public static FixedPoint operator *(FixedPoint a, FixedPoint b) { return FromRaw((a.m_raw * b.m_raw) >> C_FRACTION_BITS); }
	/// <summary>
	/// The dividend is shifted first so the quotient keeps 16 fraction bits. A zero divisor throws
	/// DivideByZeroException.
	/// </summary>
	public static FixedPoint operator /(FixedPoint a, FixedPoint b) { return FromRaw((a.m_raw << C_FRACTION_BITS) / b.m_raw); }
	public static bool operator <(FixedPoint a, FixedPoint b) { return a.m_raw < b.m_raw; }
	public static bool operator >(FixedPoint a, FixedPoint b) { return a.m_raw > b.m_raw; }
	public static bool operator <=(FixedPoint a, FixedPoint b) { return a.m_raw <= b.m_raw; }
	public static bool operator >=(FixedPoint a, FixedPoint b) { return a.m_raw >= b.m_raw; }
	public static bool operator ==(FixedPoint a, FixedPoint b) { return a.m_raw == b.m_raw; }
	public static bool operator !=(FixedPoint a, FixedPoint b) { return a.m_raw != b.m_raw; }

	public override bool Equals(object obj) { return obj is FixedPoint && ((FixedPoint)obj).m_raw == m_raw; }
	public override int GetHashCode() { return m_raw.GetHashCode(); }

	// The plain decimal, e.g. 1.5
	public override string ToString()
	{
		// Up to four decimals, in invariant culture so the separator is always a dot.
		return ((double)m_raw / C_ONE).ToString("0.####", CultureInfo.InvariantCulture);
	}

	public static FixedPoint Parse(string text)
	{
		// Parses in invariant culture and passes through float, so only float precision reaches
		// the raw value. Malformed text throws.
		return (float)double.Parse(text, CultureInfo.InvariantCulture);
	}

	public static FixedPoint Abs(FixedPoint value) { return FromRaw(Math.Abs(value.m_raw)); }
	public static FixedPoint Max(FixedPoint a, FixedPoint b) { return a > b ? a : b; }
	public static FixedPoint Min(FixedPoint a, FixedPoint b) { return a < b ? a : b; }
	/// <summary>
	/// Computed in floating point, not on the raw integer.
	/// </summary>
	public static FixedPoint Sqrt(FixedPoint value) { return (float)Math.Sqrt((double)value.m_raw / C_ONE); }

	// Rounds half away from zero.
	public static int RoundToInt(FixedPoint value)
	{
		long half = C_ONE / 2;
		// Example: 2.5 is raw 163840; adding 32768 gives 196608, and dividing by 65536 gives 3.
		// Negatives mirror this, so -2.5 gives -3.
		return (int)(value.m_raw >= 0 ? (value.m_raw + half) / C_ONE : -((-value.m_raw + half) / C_ONE));
	}

	// Seconds to game loops.
	public static int ToGameLoops(FixedPoint time)
	{
		// Multiplies in fixed point before rounding, so a fractional loop count rounds half away
		// from zero.
		return RoundToInt(time * GameConstants.C_GAME_LOOPS_PER_SECOND);
	}

	public int ToGameLoops()
	{
		return ToGameLoops(this);
	}

	// Game loops to seconds.
	public static FixedPoint GameLoopsToTime(int gameLoops)
	{
		// Casting first makes this a fixed-point division, so the fractional seconds are kept
		// rather than cut off by integer division.
		return (FixedPoint)gameLoops / GameConstants.C_GAME_LOOPS_PER_SECOND;
	}
}
