using System;
using UnityEngine;

/// <summary>
/// Flat geometry on the XY plane for sprite clipping; z is ignored.
/// </summary>
public static class Math3d {
	// Tolerance along a segment (0..1) and in world units for points on a rect edge.
	const float kSegmentEpsilon = 0.0001f;
	const float kPointEpsilon = 0.001f;
	
	/// <summary>
	/// Whether the segment touches the triangle at all: an end inside it, or a crossing with one of its edges.
	/// </summary>
	public static bool IntersectingTri(Vector3 lineStart, Vector3 lineEnd, Vector3 a, Vector3 b, Vector3 c) {
		if (PointInTri(lineStart, a, b, c) || PointInTri(lineEnd, a, b, c)) {
			return true;
		}
		return SegmentsTouch(lineStart, lineEnd, a, b) || SegmentsTouch(lineStart, lineEnd, b, c) || SegmentsTouch(lineStart, lineEnd, c, a);
	}
	
	/// <summary>
	/// Where the second segment crosses the first. The first segment's ends count, the second's do not, so a
	/// triangle edge that only starts or ends on a rect edge is no crossing. Parallel segments never cross.
	/// </summary>
	public static bool LineIntersection(ref Vector3 intersection, Vector3 line1Start, Vector3 line1End, Vector3 line2Start, Vector3 line2End) {
		float d1x = line1End.x - line1Start.x;
		float d1y = line1End.y - line1Start.y;
		float d2x = line2End.x - line2Start.x;
		float d2y = line2End.y - line2Start.y;
		float denom = d1x * d2y - d1y * d2x;
		float lengths = (float)Math.Sqrt((d1x * d1x + d1y * d1y) * (d2x * d2x + d2y * d2y));
		if (lengths == 0f || Math.Abs(denom) <= lengths * 1e-6f) {
			return false;
		}
		float sx = line2Start.x - line1Start.x;
		float sy = line2Start.y - line1Start.y;
		float t = (sx * d2y - sy * d2x) / denom;
		float u = (sx * d1y - sy * d1x) / denom;
		if (t < -kSegmentEpsilon || t > 1f + kSegmentEpsilon) {
			return false;
		}
		if (u <= kSegmentEpsilon || u >= 1f - kSegmentEpsilon) {
			return false;
		}
		intersection = new Vector3(line1Start.x + d1x * t, line1Start.y + d1y * t, 0f);
		return true;
	}
	
	/// <summary>
	/// 1 for a point inside the axis-aligned rect or on its border, -1 for a point outside.
	/// </summary>
	public static float PointInsideRect(Vector3 point, Vector3 rectMin, Vector3 rectMax) {
		float minX = Math.Min(rectMin.x, rectMax.x);
		float maxX = Math.Max(rectMin.x, rectMax.x);
		float minY = Math.Min(rectMin.y, rectMax.y);
		float maxY = Math.Max(rectMin.y, rectMax.y);
		if (point.x >= minX - kPointEpsilon && point.x <= maxX + kPointEpsilon && point.y >= minY - kPointEpsilon && point.y <= maxY + kPointEpsilon) {
			return 1f;
		}
		return -1f;
	}
	
	/// <summary>
	/// Above zero left of the line looking from start to end, below zero right of it, zero on it.
	/// </summary>
	public static float PointOnSideOfLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
		return (lineEnd.x - lineStart.x) * (point.y - lineStart.y) - (lineEnd.y - lineStart.y) * (point.x - lineStart.x);
	}
	
	/// <summary>
	/// The points sorted clockwise (y up) around their centre, starting from the one at the largest angle.
	/// </summary>
	public static Vector3[] GetClockwiseOrder(Vector3[] points) {
		float cx = 0f;
		float cy = 0f;
		for (int i = 0; i < points.Length; i++) {
			cx += points[i].x;
			cy += points[i].y;
		}
		cx /= points.Length;
		cy /= points.Length;
		float[] angles = new float[points.Length];
		Vector3[] sorted = new Vector3[points.Length];
		for (int i = 0; i < points.Length; i++) {
			angles[i] = -(float)Math.Atan2(points[i].y - cy, points[i].x - cx);
			sorted[i] = points[i];
		}
		Array.Sort(angles, sorted);
		return sorted;
	}
	
	static bool PointInTri(Vector3 p, Vector3 a, Vector3 b, Vector3 c) {
		float s1 = PointOnSideOfLine(p, a, b);
		float s2 = PointOnSideOfLine(p, b, c);
		float s3 = PointOnSideOfLine(p, c, a);
		bool anyNegative = s1 < 0f || s2 < 0f || s3 < 0f;
		bool anyPositive = s1 > 0f || s2 > 0f || s3 > 0f;
		return !(anyNegative && anyPositive);
	}
	
	// Segments that cross or meet, ends included; collinear overlaps count too.
	static bool SegmentsTouch(Vector3 p1, Vector3 p2, Vector3 q1, Vector3 q2) {
		float d1 = PointOnSideOfLine(q1, p1, p2);
		float d2 = PointOnSideOfLine(q2, p1, p2);
		float d3 = PointOnSideOfLine(p1, q1, q2);
		float d4 = PointOnSideOfLine(p2, q1, q2);
		if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f))) {
			return true;
		}
		return (d1 == 0f && OnSegment(q1, p1, p2)) || (d2 == 0f && OnSegment(q2, p1, p2)) || (d3 == 0f && OnSegment(p1, q1, q2)) || (d4 == 0f && OnSegment(p2, q1, q2));
	}
	
	static bool OnSegment(Vector3 p, Vector3 a, Vector3 b) {
		return p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);
	}
}
