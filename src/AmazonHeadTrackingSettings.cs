/*
 * Serializable settings and state for moving a screen indicator by head input. The indicator and
 * delta methods call Initialize first, which on first use spawns the indicator under the bounding
 * box's parent and computes the screen size in meters. Head input is mapped to a viewport point
 * clamped to the box, and the preview and commit checks test a movement delta against their
 * bounds. The commit timer counts down from commitWaitTime and mirrors its value into commitLabel.
 */
using UnityEngine;

[System.Serializable]
public class AmazonHeadTrackingSettings
{
	public GameObject indicatorPrefab;
	public BoxCollider headTrackingBoundingBox;
	public LetterSpacer commitLabel;
	public Color indicatorDisabledColor = Color.gray;
	public Vector2 headTrackingScale;
	public Vector2 headTrackingScaleEditor;
	public Vector2 lockAxisBounds;
	public Vector2 previewBounds;
	public Vector2 commitBounds;
	public float previewAmount = 0.5f;
	public float commitAmount = 1f;
	public float commitWaitTime = 1f;
	public float delayBetweenHeadInputs = 1f;
	public bool testHeadTracking;
	public Vector2 testHeadTrackingInput;
	/// <summary>
	/// Replaced in Initialize by the spawned sprite's own colour, which SetIndicatorEnabled puts
	/// back when re-enabled.
	/// </summary>
	Color indicatorDefaultColor = Color.white;
	bool initialized;
	GameObject indicatorGO;
	TwoDeeSprite indicatorSprite;
	float commitTimer;
	Vector2 screenSizeMeters;
	Vector3 viewportMin;
	Vector3 viewportMax;

	public bool Available()
	{
		return AndroidHelper.IsGroot();
	}

	public Vector2 GetHeadInput( bool flipHorizontal, bool flipVertical )
	{
		return Vector2.zero;
	}

	public Vector3 GetHeadInputWorldPosition( bool flipHorizontal, bool flipVertical )
	{
		Initialize();

		Vector2 localInput = GetHeadInput( flipHorizontal, flipVertical );		
		// Input in meters becomes a viewport fraction centred on 0.5. On a 0.0635 m wide screen,
		// an input of 0.03175 gives x = 1.0, the right edge.
		float x = ( localInput.x / screenSizeMeters.x ) + 0.5f;
		float y = ( localInput.y / screenSizeMeters.y ) + 0.5f;
		Vector3 center = headTrackingBoundingBox.bounds.center;
		viewportMin = Camera.main.WorldToViewportPoint( headTrackingBoundingBox.bounds.min - center );
		viewportMax = Camera.main.WorldToViewportPoint( headTrackingBoundingBox.bounds.max - center );
		// Clamping keeps the point inside the box's projected corners; minX and minY hold the
		// clamped point, not a minimum.
		float minX = Mathf.Clamp( x, viewportMin.x, viewportMax.x );
		float minY = Mathf.Clamp( y, viewportMin.y, viewportMax.y );
		Vector3 position = Camera.main.ViewportToWorldPoint( new Vector3( minX, minY, 0 ) );
		// z is zeroed so the result lies on the z = 0 plane whatever depth ViewportToWorldPoint
		// returned.
		position.z = 0;

		return position;
	}

	public bool ShouldAxisLock( Vector3 delta, bool usingX )
	{
		Initialize();
		if( usingX )
		{
			return Mathf.Abs( delta.x ) > previewBounds.x;
		}
		else
		{
			return Mathf.Abs( delta.y ) > previewBounds.y;
		}
	}
	
	public bool ShouldShowPreview( Vector3 delta )
	{
		Initialize();
        // The comparison is strict, so a delta exactly equal to a bound does not count; either
        // axis alone is enough.
        return Mathf.Abs( delta.x ) > previewBounds.x || Mathf.Abs( delta.y ) > previewBounds.y;
    }

    public bool ShouldShowCommit( Vector3 delta )
    {
    	Initialize();
		return Mathf.Abs( delta.x ) > commitBounds.x || Mathf.Abs( delta.y ) > commitBounds.y;
    }
	
	public Vector3 SetIndicatorOffset( Vector3 offset )
	{
		Initialize();
		// The box centre is converted into the parent's local space because localPosition is set
		// in that space.
		Vector3 center = indicatorGO.transform.parent.InverseTransformPoint( headTrackingBoundingBox.bounds.center );
		// Each frame the indicator moves a share of the remaining distance. At 60 fps the factor
		// is about 0.17, so a 1-unit gap shrinks to about 0.83.
		indicatorGO.transform.localPosition = Vector3.Lerp( indicatorGO.transform.localPosition, center + offset, Time.deltaTime * 10 );
		return indicatorGO.transform.position;
	}

	public void ShowIndicator()
	{
		Initialize();
		indicatorGO.SetActive( true );
	}
	
	public void HideIndicator()
	{
		Initialize();
		indicatorGO.SetActive( false );
	}
	
	public void SetIndicatorEnabled( bool enabled )
	{
		// Does not call Initialize, so before the first Initialize it does nothing because
		// indicatorSprite is still null.
		if( indicatorSprite != null )
		{
			if( enabled )
			{
				indicatorSprite.color = indicatorDefaultColor;
			}
			else
			{
				indicatorSprite.color = indicatorDisabledColor;
			}
	        indicatorSprite.Commit();
		}
	}
	
	public void ResetCommitTimer()
	{
		// Skipping when the timer is already full avoids rewriting the label every frame.
		// commitTimer starts at 0, so the first call refreshes unless commitWaitTime is 0.
		if( commitTimer == commitWaitTime ) return;
		commitTimer = commitWaitTime;
		RefreshCommitLabel();
	}
	
	public bool StepCommitTimer( float delta )
	{
		bool commit = false;
		commitTimer -= delta;
		// The timer is clamped at 0. With commitWaitTime 1 and steps of 0.4 it reads 0.6, 0.2,
		// then 0 and returns true, and it keeps returning true on each step until
		// ResetCommitTimer.
		if( commitTimer <= 0 )
		{
			commitTimer = 0;
			commit = true;
		}
		RefreshCommitLabel();
		return commit;
	}

	void Initialize()
	{
		// initialized is set before the null check, so a missing bounding box is not retried and
		// indicatorGO stays null.
		if( initialized ) return;
		initialized = true;

		if( headTrackingBoundingBox == null ) return;
		
		indicatorGO = Object.Instantiate( indicatorPrefab ) as GameObject;
		indicatorGO.transform.parent = headTrackingBoundingBox.transform.parent;
		indicatorGO.transform.position = headTrackingBoundingBox.bounds.center;
		indicatorSprite = indicatorGO.GetComponent<TwoDeeSprite>();
		
		if( indicatorSprite != null )
		{
			indicatorDefaultColor = indicatorSprite.color;
		}

		// A dpi of 0 falls back to 160. For example, 1080 pixels at 432 dpi is 2.5 inches, and
		// times 0.0254 that gives 0.0635 m.
		float dpi = Screen.dpi == 0 ? 160f : Screen.dpi;
		screenSizeMeters.x = Screen.width * ( 1f / dpi );
		screenSizeMeters.y = Screen.height * ( 1f / dpi );
		screenSizeMeters *= 0.0254f;
	}
	
	void RefreshCommitLabel()
	{		
		if( commitLabel != null )
		{
			// N2 gives two decimals, so 0.6 shows as 0.60.
			commitLabel.text = commitTimer.ToString("N2");
			commitLabel.forceUpdate = true;
		}
	}
	
	void SetupHeadTracking()
	{
	}
}
