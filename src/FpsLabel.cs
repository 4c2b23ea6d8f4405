/*
 * Shows a frame rate on a LetterSpacer pinned to the top-right corner of the main camera view,
 * averaged over about half a second of real time.
 */
using UnityEngine;

public class FpsLabel : MonoBehaviour 
{
    #region ATTRIBUTES
	float last;
	int frames = 0;

	float waitTimer = 0f;
    float accumulated;
    const float waitTime = 0.5f; // Half second

	public LetterSpacer fpsText;
    #endregion

    #region MB_METHODS
    // Use this for initialization
    void Awake () 
	{
		// Awake needs the GameCamera singleton and Camera.main to exist. The label becomes a child
		// of the camera and keeps its own z.
		last = Time.realtimeSinceStartup;
        this.transform.parent = VoSingleton<GameCamera>.I.transform;
        Vector3 pinnedPoint = Camera.main.ViewportToWorldPoint(new Vector3(1, 1));
        this.transform.position = new Vector3(pinnedPoint.x, pinnedPoint.y, this.transform.position.z);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Uses real time since startup, so time scale has no effect on it.
		float current = Time.realtimeSinceStartup;
		float delta = current - last;
        accumulated += delta;
		last = current;
		frames++;

		waitTimer += delta;
		if(waitTimer >= waitTime)
		{
			if(fpsText != null)
			{
                // For example, 30 frames over 0.5 s shows 60.00.
                float fps = frames / accumulated;
				fpsText.text = fps.ToString("f2");
				fpsText.forceUpdate = true;
			}
			frames = 0;
			waitTimer = 0f;
            accumulated = 0f;
		}
	}
    #endregion
}
