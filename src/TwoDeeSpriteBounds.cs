/*
 * Each frame, turns the bounds rect, offset by this object's world position, into four corner
 * points, first scaling the rect by the parent sprite's local scale when a parent is set. It
 * copies those corners into every non-null listed sprite and marks each as bounded by this
 * component. hasChanged is set when the scaled rect or the position differs from the last frame,
 * and TwoDeeSprite reads it to clip its mesh again. trans is cached in Awake, so Update needs
 * Awake to have run first.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TwoDeeSpriteBounds : MonoBehaviour
{
	// Clip bounds
	public TwoDeeSprite[] sprites = new TwoDeeSprite[0];
	public Rect bounds;
	
	public bool hasChanged = false;
	public bool drawGizmos = false;
	
	/// <summary>
	/// When set, its local scale resizes the rect.
	/// </summary>
	public TwoDeeSprite parent;
	
	private Transform trans;
	private Rect oldBounds;
	private Vector3 oldPosition;
	
	/// <summary>
	/// Corner order is (xMin,yMin), (xMin,yMax), (xMax,yMax), (xMax,yMin); TwoDeeSprite joins
	/// neighbours into edges and uses entries 0 and 2 as opposite corners.
	/// </summary>
	private Vector3[] points = new Vector3[4];
	
	// Initialization
	//------------------------------------------------------
	void Awake ()
	{
		trans = transform;
	}
	//------------------------------------------------------
	
	// Update: Determine if we have changed or not
	//------------------------------------------------------
	void Update ()
	{
		Rect newBounds = bounds;
		
		if (parent != null)
		{
			newBounds.x *= parent.trans.localScale.x;
			newBounds.y *= parent.trans.localScale.y;
			
			newBounds.width *= parent.trans.localScale.x;
			newBounds.height *= parent.trans.localScale.y;
			
			// Example: x 0, width 10, scale 0.5 gives x 2.5 and width 5, keeping the horizontal
			// centre at 5.
			newBounds.x += bounds.width * (1 - parent.trans.localScale.x) * 0.5f;
			newBounds.y -= bounds.height * (1 - parent.trans.localScale.y) * 0.5f;
		}
		
		points[0] = (Vector2)trans.position + new Vector2(newBounds.xMin, newBounds.yMin);
		points[1] = (Vector2)trans.position + new Vector2(newBounds.xMin, newBounds.yMax);
		points[2] = (Vector2)trans.position + new Vector2(newBounds.xMax, newBounds.yMax);
		points[3] = (Vector2)trans.position + new Vector2(newBounds.xMax, newBounds.yMin);
		
		foreach (TwoDeeSprite spr in sprites)
		{
			// A null entry is passed over; the other sprites still receive bounds.
			if (spr == null) continue;
			
			spr.hasBounds = true;
			spr.bounds = this;
			
			// A new array per sprite, so no sprite holds this component's points array.
			spr.boundPoints = new Vector3[4];
			spr.boundPoints[0] = points[0];
			spr.boundPoints[1] = points[1];
			spr.boundPoints[2] = points[2];
			spr.boundPoints[3] = points[3];
		}
		
		// Compares the scaled rect and the position, so sprites are clipped again when either
		// changes.
		hasChanged = oldBounds != newBounds || oldPosition != trans.position;
		
		oldBounds = newBounds;
		oldPosition = trans.position;
	}
	//------------------------------------------------------
	
	void OnDrawGizmos ()
	{
		if (!drawGizmos) return;
		
		Gizmos.color = Color.white;
		// The Vector2 sum in Update gives every corner z 0, so this z only lasts until the next
		// Update.
		for (int i = 0; i < points.Length; i ++) points[i].z = 10;
		
		Gizmos.DrawLine(points[0], points[1]);
		Gizmos.DrawLine(points[1], points[2]);
		Gizmos.DrawLine(points[2], points[3]);
		Gizmos.DrawLine(points[3], points[0]);
	}
}
