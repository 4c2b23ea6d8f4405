using UnityEngine;

/// <summary>
/// Feeds the LetterSpacer on the same object: a key's translation, or any other text as it is, laid
/// out for the current language.
/// </summary>
public class LocalizedText : MonoBehaviour {
	private LetterSpacer letterSpacer;
	
	public void SetTranslation(string keyOrText) {
		SetText(VoSingleton<Localizer>.I.GetTranslation(keyOrText));
	}
	
	public void ClearField() {
		SetText(string.Empty);
	}
	
	private void SetText(string text) {
		if (letterSpacer == null) {
			letterSpacer = GetComponent<LetterSpacer>();
		}
		Language language = VoSingleton<Localizer>.I.GetCurrentLanguage();
		// A new language changes the layout even when the text stays the same.
		if (letterSpacer.language != language) {
			letterSpacer.language = language;
			letterSpacer.forceUpdate = true;
		}
		letterSpacer.text = text;
	}
}
