/*
 * Static helpers for fixed-point angle and circle geometry, a walk along grid cells, a digit
 * parser, AES encryption, a volume-to-decibel curve and a recursive directory copy. The
 * trigonometry passes through float and double before returning to FixedPoint, so those results
 * carry float precision.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class Util
{
	// Angle in degrees, 0 along +x, counter-clockwise, in [0, 360).
	public static FixedPoint AngleBetweenPoints(FVector2 from, FVector2 to)
	{
		FVector2 d = to - from;
		// Atan2 gives -180 to 180, and NormalizeAngle lifts negatives, so from (0,0) to (0,-1)
		// gives 270 rather than -90.
		return NormalizeAngle((float)(Math.Atan2((float)d.y, (float)d.x) * 180.0 / Math.PI));
	}

	public static FVector2 PointOnCircle(FVector2 center, FixedPoint angle, FixedPoint radius)
	{
		double radians = (float)angle * Math.PI / 180.0;
		return center + new FVector2((float)Math.Cos(radians), (float)Math.Sin(radians)) * radius;
	}

	public static FixedPoint NormalizeAngle(FixedPoint angle)
	{
		while (angle < 0)
			angle += 360;
		while (angle >= 360)
			angle -= 360;
		return angle;
	}

	// Whether a circle touches the convex box whose corners are given in order around it.
	public static bool CircleIntersectsWithArbitraryBox(FVector2 circleCenter, FixedPoint radius, FVector2 corner1, FVector2 corner2, FVector2 corner3, FVector2 corner4)
	{
		FVector2[] corners = { corner1, corner2, corner3, corner4 };
		int side = 0;
		bool inside = true;
		for (int i = 0; i < 4; i++)
		{
			FVector2 a = corners[i];
			FVector2 b = corners[(i + 1) % 4];
			// A circle touching any edge returns true at once. Otherwise the centre must lie on
			// one side of every edge, judged by the sign of each cross product, with zero signs
			// not voting, so either winding works. Example: square (0,0),(2,0),(2,2),(0,2), centre
			// (1,1), radius 0.5: each edge is 1 away and each cross is 2, so the result is true.
			if (DistanceToSegment(circleCenter, a, b) <= radius)
				return true;

			FixedPoint cross = (b.x - a.x) * (circleCenter.y - a.y) - (b.y - a.y) * (circleCenter.x - a.x);
			int sign = cross > 0 ? 1 : (cross < 0 ? -1 : 0);
			if (sign != 0 && side != 0 && sign != side)
				inside = false;
			if (sign != 0)
				side = sign;
		}
		return inside;
	}

	private static FixedPoint DistanceToSegment(FVector2 p, FVector2 a, FVector2 b)
	{
		FVector2 ab = b - a;
		FixedPoint lengthSquared = ab.x * ab.x + ab.y * ab.y;
		FixedPoint t = lengthSquared > 0 ? ((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / lengthSquared : (FixedPoint)0;
		t = FixedPoint.Max(0, FixedPoint.Min(1, t));
		return FVector2.Distance(p, a + ab * t);
	}

	// From the centre of a cell, how far along the direction the last pathable cell's centre lies.
	public static FixedPoint DistanceToLastPathablePointAlongLine(GridCoords start, FVector2 direction)
	{
		// Each axis is rounded and then reduced to its sign, so (0.9, 0.3) walks along (1,0). The
		// start cell itself is not tested, and each step adds 1, diagonal or not.
		int dx = Math.Sign(FixedPoint.RoundToInt(direction.x));
		int dy = Math.Sign(FixedPoint.RoundToInt(direction.y));
		if (dx == 0 && dy == 0)
			return 0;

		int steps = 0;
		GridCoords cell = new GridCoords(start.x + dx, start.y + dy);
		while (Pathing.IsPathable(cell, null))
		{
			steps++;
			cell = new GridCoords(cell.x + dx, cell.y + dy);
		}
		return steps;
	}

	// Digits only; 0 when there are none.
	public static int IntParseFast(string value)
	{
		int result = 0;
		for (int i = 0; i < value.Length; i++)
		{
			// Other characters are skipped without stopping the scan, so "-12" and "1a2" both give
			// 12.
			if (value[i] >= '0' && value[i] <= '9')
				result = 10 * result + (value[i] - '0');
		}
		return result;
	}

	public static string Encrypt(string plainText, string base64Key, out string ivBase64)
	{
		using (Aes aes = Aes.Create())
		{
			// Aes.Create defaults to CBC with PKCS7 padding. The key must decode to 16, 24 or 32
			// bytes, or setting it throws. A fresh IV is made on each call and comes back in
			// ivBase64, and it is needed to decrypt.
			aes.Key = Convert.FromBase64String(base64Key);
			aes.GenerateIV();
			ivBase64 = Convert.ToBase64String(aes.IV);
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
		}
	}

	// Volume fraction (0..1) to decibels for the mixer; silence is -80 dB.
	public static float PercentToDB(float percent)
	{
		if (percent <= 0f)
			return -80f;
		// 1 gives 0 dB, 0.5 about -6 dB and 0.01 gives -40 dB; fractions under 0.0001 clamp to
		// -80.
		return Math.Max(-80f, 20f * (float)Math.Log10(percent));
	}

	// Copies a directory's files (and sub-directories) into destDir; an empty destDir is the working directory.
	public static void DirectoryCopy(string sourceDir, string destDir, bool copySubDirs)
	{
		DirectoryInfo dir = new DirectoryInfo(sourceDir);
		// CreateDirectory would throw on an empty path. With an empty destDir, Path.Combine leaves
		// just the file name, relative to the working directory, and existing files are
		// overwritten.
		if (destDir != string.Empty)
			Directory.CreateDirectory(destDir);

		foreach (FileInfo file in dir.GetFiles())
			file.CopyTo(Path.Combine(destDir, file.Name), true);

		if (copySubDirs)
		{
			foreach (DirectoryInfo subDir in dir.GetDirectories())
				DirectoryCopy(subDir.FullName, Path.Combine(destDir, subDir.Name), true);
		}
	}
}
