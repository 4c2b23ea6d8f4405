/*
 * On the PlayStore, AmazonStore and xiaomi build types, Awake deactivates both social buttons and
 * their labels; on other build types they're left as in the scene.
 */
using UnityEngine;

/** simple helper class for hiding buttons on certain builds
*/
public class ScoreBarHelper : MonoBehaviour {

	public GameObject socialPlatformButton;
	public GameObject twitterButton;
	
	public GameObject socialPlatformText;
	public GameObject twitterText;
	
	void Awake () {
		if( BuildManager.type == BuildType.PlayStore || BuildManager.type == BuildType.AmazonStore || 
        	BuildManager.type == BuildType.xiaomi) {
			
			socialPlatformButton.SetActive(false);
			twitterButton.SetActive(false);
			socialPlatformText.SetActive(false);
			twitterText.SetActive(false);
		}
	}
}
