using UnityEngine;
using System;

/// <summary>
/// Clips its quad against the rectangle given by a TwoDeeSpriteBounds, rebuilding vertices, uvs and
/// colours as a flat triangle list.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("TwoDee/Sprite")]
public class TwoDeeSprite : TwoDeeSpriteInternal
{
	// Clip mesh
	public TwoDeeSpriteBounds bounds = null;
	/// <summary>
	/// Four world-space corners written by TwoDeeSpriteBounds each frame; GetMeshData indexes 0 to
	/// 3, so it must hold four points.
	/// </summary>
	public Vector3[] boundPoints = null;
	/// <summary>
	/// Set true by the bounds each frame and cleared once the clipped mesh is built, so clipping
	/// runs only after fresh points arrive.
	/// </summary>
	public bool hasBounds = false;
	
	/// <summary>
	/// The rectangle's four edges as start and end pairs, edge n running from corner n to corner
	/// n+1, wrapping back to corner 0.
	/// </summary>
	private Vector3[,] boundLines = new Vector3[4,2];
	private Vector3[] saveVerts = new Vector3[0];
	private bool updateBounds = true;
	
	// Initialization
	//------------------------------------------------------
	public override void OnEnable()
	{
		base.OnEnable();
		
		// Update bounds
		updateBounds = true;
	}
	//------------------------------------------------------
	
	// Each frame
	//------------------------------------------------------
	public override void Update()
	{
		// Update bounds
		if (bounds != null)
		{
			// Rebuild whenever the rectangle moves, this sprite moves, or a rebuild is still
			// pending.
			if (bounds.hasChanged || trans.hasChanged || updateBounds) 
			{ 
				CommitLight();
				updateBounds = true;
			}
		}
	}
	//------------------------------------------------------
	
	// Generate a mesh
	//------------------------------------------------------
	public override MeshData GetMeshData(MeshData savedData)
	{
		// Only vertices 0 to 3 and uv 0 and 2 are read below, so the source data must still be the
		// unclipped quad.
		MeshData md = base.GetMeshData(null);
		
		// Set clipping area of sprite
		if (updateBounds && hasBounds && bounds != null)
		{
			// Both flags are cleared up front so the clip runs once per bounds update, not on
			// every later call.
			hasBounds = false;
			updateBounds = false;
			
			// Clipping works in the XY plane; depth would upset the line tests.
			for (int b = 0; b < 4; b ++) boundPoints[b].z = 0;
			boundLines[0,0] = boundPoints[0]; boundLines[0,1] = boundPoints[1]; 
			boundLines[1,0] = boundPoints[1]; boundLines[1,1] = boundPoints[2]; 
			boundLines[2,0] = boundPoints[2]; boundLines[2,1] = boundPoints[3]; 
			boundLines[3,0] = boundPoints[3]; boundLines[3,1] = boundPoints[0]; 
			
			// Our two triangles representing a quad
			Array.Resize(ref saveVerts, 6);
			
			// Split in world space into triangles 0-1-3 and 1-2-3 so they compare with the
			// world-space bound points.
			saveVerts[0] = trans.TransformPoint(md.vertices[0]);
			saveVerts[1] = trans.TransformPoint(md.vertices[1]);
			saveVerts[2] = trans.TransformPoint(md.vertices[3]);
			saveVerts[3] = trans.TransformPoint(md.vertices[1]);
			saveVerts[4] = trans.TransformPoint(md.vertices[2]);
			saveVerts[5] = trans.TransformPoint(md.vertices[3]);
			
			saveVerts = SliceQuad(saveVerts);
			
			// Get the bounds of our first point
			Vector3 minB = md.vertices[0];
			// Vertices 0 and 2 are taken as opposite corners of the quad; uvs are interpolated
			// between them.
			Vector3 maxB = md.vertices[2];
			
			// Get the min and max uv positions
			Vector3 uv1 = (Vector3)md.uv[0];
			Vector3 uv2 = (Vector3)md.uv[2];
			
			// Get the vertex color of the first vertex
			Color32 col = md.colors[0];
			
			int amt = saveVerts.Length;
			
			// Fully clipped away: a degenerate triangle placed far off keeps the mesh non-empty
			// while drawing nothing visible.
			if (amt == 0) 
			{ 
				amt = 3; 
				Array.Resize(ref saveVerts, 3);
				saveVerts[0] = Vector3.one * 2000;
				saveVerts[1] = Vector3.one * 2000;
				saveVerts[2] = Vector3.one * 2000;
			}
			
			Array.Resize(ref md.vertices, amt);
			Array.Resize(ref md.tris, amt);
			Array.Resize(ref md.colors, amt);
			Array.Resize(ref md.uv, amt);
			
			for (int i = 0; i < amt; i ++) 
			{
				md.vertices[i] = trans.InverseTransformPoint(saveVerts[i]);
				// Back in local space; depth is flattened to match the planar clip.
				md.vertices[i].z = 0;
				md.tris[i] = i;
				md.colors[i] = col;
				
					// Position within the original quad as a 0..1 fraction, mapped to the matching
					// uv range so texture stays fixed while the outline shrinks.
					Vector3 pix = VoHelp.Delerp(minB, maxB, md.vertices[i]);
					md.uv[i] = new Vector2(Mathf.Lerp(uv1.x, uv2.x, pix.x), Mathf.Lerp(uv1.y, uv2.y, pix.y));
			}
		}
		
		return md;
	}
	
	// Cuts a quad into two-tris, then recurses until the triangles fit the clip square
	//------------------------------------------------------
	Vector3[] SliceQuad (Vector3[] twoTri, int recursion = 0)
	{
		// Input is a flat list of triangles, three vertices each; any leftover vertices are
		// ignored.
		int t = twoTri.Length / 3;
		
		for (int i = 0; i < t * 3; i ++) twoTri[i].z = 0;
		
		Vector3[] retVert = new Vector3[0];
		
		for (int i = 0; i < t; i ++) 
		{
			Vector3[] tri = new Vector3[] { twoTri[i * 3], twoTri[1 + i  * 3], twoTri[2 + i  * 3] };
			
			bool needsRecursion;
			Vector3[] genTri = SliceTriangle(tri, recursion, out needsRecursion);
			
			// More than three vertices means the triangle was split into several, which may still
			// cross other edges, so they are sliced again.
			if (genTri.Length > 3) 
			{
				genTri = SliceQuad(genTri, recursion + 1);
			}
			
			retVert = VoHelp.Concat(retVert, genTri);
		}
		
		return retVert;
	}
	
	private class Intersection
	{
		public Vector3 point;
		public Vector3[] line = new Vector3[2];
		public Intersection () { }
	}
	
	private class Gizmo
	{
		public int recursion = 0;
		public bool drawLine = false;
		public Vector3 point = Vector3.zero;
		public Vector3 line1 = Vector3.zero;
		public Vector3 line2 = Vector3.zero;
		public Color color = Color.red;
		public Gizmo () { }
	}
	
	/// <summary>
	/// Returns the visible part of one triangle as a flat list of zero, one, two or three
	/// triangles; needsRecursion is raised after a third crossing is found.
	/// </summary>
	Vector3[] SliceTriangle (Vector3[] tri, int recursion, out bool needsRecursion)
	{
		Vector3[] retTri = new Vector3[0];
		needsRecursion = false;
		
		// We'll store our two intersections in here
		int intersects = 0;
		Intersection[] inter = new Intersection[2];
		// Count how many intersections from a line from the rect to the triangle
		int maxInsec = 0;
		
		// Iterate through each of our four lines in the rect
		for (int line = 0; line < 4; line ++)
		{
			int intsect = 0;
			
			// Skip rect edges that do not touch the triangle at all.
			if (!Math3d.IntersectingTri(boundLines[line,0], boundLines[line,1], tri[0],tri[1],tri[2]))
			continue;
			
			// Test each of our 3 triangle lines
			for (int i = 0; i < 3; i ++)
			{
				Vector3 l1 = tri[i];
				Vector3 l2 = (i == 2) ? tri[0] : tri[i + 1];
				
				// Find the intersecion
				Vector3 intsectVal = new Vector3(); // (x, y, z)
				if (Math3d.LineIntersection(ref intsectVal, boundLines[line,0], boundLines[line,1], l1, l2))
				{
					// If it has too many intersections now, tell it to recurse after this pass
					if (intersects == 2)
					{
						// Only two crossings are stored; later ones are left to the next slicing
						// pass.
						needsRecursion = true;
						break;
					}
					
					inter[intersects] = new Intersection();
					inter[intersects].point = intsectVal;
					inter[intersects].line[0] = boundLines[line,0];
					inter[intersects].line[1] = boundLines[line,1];
					
					intersects ++;
					intsect ++;
				}
			}
			
			maxInsec = Mathf.Max(maxInsec, intsect);
		}
		
		// LOGIC:
		
		// Intersections: 
		// 0: If all points are inside the rect, then allwd. Else, if all are to the right or left of the same side, don't allow.
		// 1: Neither go in, so check to see if it's not completely out. If so than check if we are about the rect. Otherwise allow everything.
		// 2: Cut both lines at intersection and combine everything above the line with the two insection points
		// 2 (both on the same line): Get closestmost vertex which isn't in the rect, then cut along the line and connect it with the intersection points
		
		if (intersects == 0 || intersects == 1) // Zero or one intersection
		{
			// Check to see if all points are out of the rect
			bool anyPtsFree = false;
			for (int i = 0; i < 3; i ++)
			{
				// The value -1 or less is treated as a corner outside the rect; the triangle is
				// kept only when no corner is.
				float min = Math3d.PointInsideRect(tri[i], boundPoints[0], boundPoints[2]);
				
				// Found a point which is inside the rect!
				if (min <= -1) { anyPtsFree = true; break; }
			}
			
			if (!anyPtsFree) { retTri = tri; }
		}
		else if (intersects == 2 && maxInsec == 2) // One of the triangle's lines are both intesecting with the rect
		{
			// Corners are split by which side of the first crossed rect edge they fall on; the
			// side with one corner holds the free point.
			int argh = 0; Vector3[] first = new Vector3[4];
			int bargh = 0; Vector3[] second = new Vector3[4];
			
			// Sort our test points
			for (int i = 0; i < 3; i ++)
			{
				float isLeft = Math3d.PointOnSideOfLine(tri[i], inter[0].line[0], inter[0].line[1]);
				
				if (isLeft > 0)
				{
					first[argh] = tri[i];
					argh ++;
				}
				else
				{
					second[bargh] = tri[i];
					bargh ++;
				}
			}
			
			// Get our free point
			Vector3 freePoint;
			Vector3[] freePair;
			if (argh > bargh) 
			{
				freePair = first;
				freePoint = second[0];
			}
			else 
			{
				freePair = second;
				freePoint = first[0];
			}
			
			// Check to see if the point is inside the rect, and the intersecting segment belongs to that point
			bool thisPointInRect = (Math3d.PointInsideRect(freePoint, boundPoints[0], boundPoints[2]) == 1);
			
			// Check to see if the points are outside of the rect, but the intersecting segment belongs to both points
			bool otherPointInRect = false;
			
			if (!thisPointInRect)
			{
				for (int i = 0; i < 2; i ++)
				{
					Vector3 pt = freePair[i];
					
					if (Math3d.PointInsideRect(pt, boundPoints[0], boundPoints[2]) == 1)
					{
						otherPointInRect = true;
						break;
					}
				}
			}
			
			// Check to see if none of the points are in the rect, but the segment intersects with all three
			if (!otherPointInRect && !thisPointInRect) { otherPointInRect = true; thisPointInRect = true; }
			
			// There's only one free point and it lies in the rect, so we cut from that point to the intersections
			if (thisPointInRect)
			{
				Array.Resize(ref retTri, 3);
				retTri[0] = freePoint;
				retTri[1] = inter[0].point;
				retTri[2] = inter[1].point;
			}
			
			// The two intersecting points are inside, so we cut from the points to the intersections
			if (otherPointInRect) 
			{ 
				// Construct a quad
				freePair[2] = inter[0].point;
				freePair[3] = inter[1].point;
				// Four points have no fixed order, so they are sorted around before splitting into
				// triangles 0-1-3 and 1-2-3.
				freePair = Math3d.GetClockwiseOrder(freePair);
				
				// Add it to the end of our triangle, so we can check to see if it has more intersections
				int len = retTri.Length;
				Array.Resize(ref retTri, len + 6);
					retTri[len] = freePair[0];
					retTri[len + 1] = freePair[1];
					retTri[len + 2] = freePair[3];
					retTri[len + 3] = freePair[1];
					retTri[len + 4] = freePair[2];
					retTri[len + 5] = freePair[3];
			}
			
		}
		else if (intersects == 2 && maxInsec == 1) // One line is inside the rect
		{
			// Make sure they are from the same line
			bool isSame = false;
			Vector3 lineEnd = Vector3.zero;
			
			for (int l1 = 0; l1 < 2 && !isSame; l1 ++)
			{
				for (int l2 = 0; l2 < 2; l2 ++)
				{
					// Both crossings must share a rect corner; that corner closes the cut shape.
					if (inter[0].line[l1] == inter[1].line[l2]) 
					{ isSame = true; lineEnd = inter[0].line[l1]; break; }
				}
			} 
			
			// Crossings on opposite rect edges are not handled here and drop the triangle.
			if (!isSame) return retTri;
			
			// Find if only one side is going into the rect so we can cut it proper
			int pointsIn = 0;
			Vector3[] pntsInside = new Vector3[2];
			for (int i = 0; i < 3; i ++)
			{
				if (Math3d.PointInsideRect(tri[i], boundPoints[0], boundPoints[2]) == 1)
				{
					pntsInside[pointsIn] = tri[i];
					pointsIn ++;
				}
			}
			
			// No points are in the rect, so the edge contains one edge and the two points
			if (pointsIn == 0)
			{   
				Array.Resize(ref retTri, 3);
				retTri[0] = lineEnd;
				retTri[1] = inter[0].point;
				retTri[2] = inter[1].point;
			}
			// One point is in the rect, so it creates a quad, then cuts it into two
			else if (pointsIn == 1)
			{
				Vector3[] tPnt = new Vector3[4];
				tPnt[0] = lineEnd;
				tPnt[1] = pntsInside[0];
				tPnt[2] = inter[0].point;
				tPnt[3] = inter[1].point;
				
				tPnt = Math3d.GetClockwiseOrder(tPnt);
				
				int len = retTri.Length;
				Array.Resize(ref retTri, len + 6);
					retTri[len] = tPnt[0];
					retTri[len + 1] = tPnt[1];
					retTri[len + 2] = tPnt[3];
					retTri[len + 3] = tPnt[1];
					retTri[len + 4] = tPnt[2];
					retTri[len + 5] = tPnt[3];
			} 
			// Two points are in the rect, so it creates two triangles
			else if (pointsIn == 2) 
			{
				Vector3[] tPnt = new Vector3[5];
				tPnt[0] = lineEnd;
				tPnt[1] = pntsInside[0];
				tPnt[2] = pntsInside[1];
				tPnt[3] = inter[0].point;
				tPnt[4] = inter[1].point;
				
				// Five points are ordered around and fanned from point 0 into three triangles.
				tPnt = Math3d.GetClockwiseOrder(tPnt);
				
				int len = retTri.Length;
				Array.Resize(ref retTri, len + 9);
					retTri[len] = tPnt[0];
					retTri[len + 1] = tPnt[1];
					retTri[len + 2] = tPnt[2];
					retTri[len + 3] = tPnt[0];
					retTri[len + 4] = tPnt[2];
					retTri[len + 5] = tPnt[3];
					retTri[len + 6] = tPnt[0];
					retTri[len + 7] = tPnt[3];
					retTri[len + 8] = tPnt[4];
			}
		}
		
		return retTri;
	}
	//------------------------------------------------------
}
