using UnityEngine;

public class ReplaceButton : MonoBehaviour {


	public SimpleButton button;
	public ButtonData defaultButton;
	public ButtonData iOSButton;
	public ButtonData androidButton;

    // Use this for initialization
    void Awake () {

		//If Button is null
		if (button == null) {
			button = GetComponent<SimpleButton>();
		}

		//Replace Default Values
		if (button != null) {
			button.SetData(defaultButton);

			#if UNITY_IPHONE
			button.SetData(iOSButton);
			#else
			button.SetData(androidButton);
			#endif
		}
	
	}
	
}
