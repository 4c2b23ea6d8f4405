/*
 * Writes the current version string into a LetterSpacer and pins it to the bottom-right corner of
 * the main camera view, as a child of the game camera.
 */
using UnityEngine;

public class VersionLabel : MonoBehaviour 
{
    #region ATTRIBUTES
	public LetterSpacer versionText;
    #endregion

    #region MB_METHODS
    // Use this for initialization
    void Awake () 
	{
		// versionText must be assigned in the inspector, because Awake uses it with no null check.
		versionText.text = VoRemember.kCurrentVersion;
		versionText.forceUpdate = true;
        this.transform.parent = VoSingleton<GameCamera>.I.transform;
        Vector3 pinnedPointNE = Camera.main.ViewportToWorldPoint(new Vector3(1, 1));
        Vector3 pinnedPointSE = Camera.main.ViewportToWorldPoint(new Vector3(0, 0));
        // x comes from the viewport's right edge and y from its bottom edge; z is kept.
        this.transform.position = new Vector3(pinnedPointNE.x, pinnedPointSE.y, this.transform.position.z);
	}
    #endregion
}
