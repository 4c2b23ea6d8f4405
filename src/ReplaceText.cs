using UnityEngine;

public class ReplaceText : MonoBehaviour {

    public LetterSpacer textField;
    public string defaultText = string.Empty;
    public string iOSText = string.Empty;
    public string androidText = string.Empty;

    // Use this for initialization
    void Awake()
    {

        //If Text Field is null
        if (textField == null)
        {
            textField = GetComponentInChildren<LetterSpacer>();
        }

        //Replace Default Values
        if (textField != null)
        {
            if (!string.IsNullOrEmpty(defaultText))
            {
                textField.text = defaultText;
            }

#if UNITY_IPHONE
            if (!string.IsNullOrEmpty(iOSText))
            {
                textField.text = iOSText;
            }
#else
			if(!string.IsNullOrEmpty(androidText))
			{
				textField.text = androidText;
			}
#endif

            textField.forceUpdate = true;
        }

    }

}
