/*
 * Shows a name-entry plaque over a darkened screen. The name is prefilled from the name saved for
 * this device, then the most recent name, then a localized default. Activate starts the fade-in,
 * the plaque slide-in (which opens the touch keyboard) and the blinking cursor. Text comes from
 * the touch keyboard, polled in OnGUI, or from key events where no touch keyboard is used, and
 * each edit goes through SetText. Done runs once per activation: it saves the name under two keys,
 * saves the score and starts the exit coroutines, which load the next menu and deactivate this
 * one.
 */
using UnityEngine;
using System.Collections;
using ArabicSupport;

public class NameMenu : Menu
{
	public TwoDeeSprite blackness;
	public Transform plaque;
	public Transform plaqueExit;
	public LetterSpacer cursor;
	public LetterSpacer field;
	public LocalizedText fieldLocalized;
	/// <summary>
	/// The edited name; SetText strips, truncates and cleans it, and the one direct append is
	/// followed at once by SetText.
	/// </summary>
	private string text;
	public float fadeTime = 0.25f;
	public float moveTime = 1.0f;
	/// <summary>
	/// Keeps the FlashCursor loop alive; MovePlaqueIn sets it and MovePlaqueOut clears it.
	/// </summary>
	private bool flashCursor;
	/// <summary>
	/// Makes Done a no-op after its first call, since pause, Escape, Return and the keyboard can
	/// all trigger it; Activate resets it.
	/// </summary>
	private bool gone;
	/// <summary>
	/// On the first showing the keyboard opens after the slide ends; on later showings it opens
	/// halfway through.
	/// </summary>
	private bool firstTime = true;
	public int maxCharacters = 16;
	public float textScale = 120f;
    /// <summary>
    /// OnGUI only polls the touch keyboard once ShowKeyboard has set this; nothing here clears it.
    /// </summary>
    bool keyboardDeployed;
	
	private TouchScreenKeyboard keyboard;

	public static NameMenu Load()
	{
		GameObject go = Loader.I.LoadGameObjectResource("Menus/NameMenu");
		NameMenu menu = go.GetComponent<NameMenu>();
		return menu;
	}
	
	void Awake()
	{
		Threes.I.ui.namePlaque = this;
	}
	
	// Use this for initialization
	void Start ()
	{
	}

	/// <summary>
	/// Pausing while open commits the name as if entry had finished.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if (activated) {
			Debug.Log("app pause");
			Done();
		}
	}
	
	public static string GetName()
	{
		string n = VoRemember.String("Name"+VoDevices.localId);

		return n;
	}
	
	public override void Activate(Menu deactivate = null)
	{
		base.Activate(deactivate);
		gone = false;

		if(Localizer.I.GetCurrentLanguage()==Language.Arabic) {
			field.forceRightToLeft = true;
		} else {
			field.forceRightToLeft = false;
		}
		
		// Fallback order: per-device name, then "NameRecent", then the localized prefilled name.
		string startText = GetName();
		if(startText.Length == 0)
			startText = VoRemember.String("NameRecent");
		if(startText.Length == 0)
			startText = Localizer.I.GetTranslation("GameOver_PreFilledName");
			
		SetText(startText);
				
		StartCoroutine(FadeBlackIn());

		// The plaque starts offscreen on the side opposite the last board move, shifted 360 units
		// toward negative z.
		plaque.position = GameCamera.GetOffscreenPosition(Threes.DirToId(-Threes.lastMoveDir));
		plaque.position -= Vector3.forward * 360f;
		
		StartCoroutine(MovePlaqueIn());
		
		StartCoroutine(FlashCursor());

		VoBinding.ScreenPoint("Name Menu");
	}
	
	IEnumerator FadeBlackIn()
	{
		float t = 0f;
		while(t<fadeTime)
		{
			t += Time.deltaTime;
			blackness.color.a = VoHelp.Smooth(t / fadeTime)*0.8f;
			blackness.Commit();
			yield return null;
		}
	}
	
	IEnumerator MovePlaqueIn()
	{
		VoAudio.Play(Threes.I.sound.whoosh,1f,true);
				
		Vector3 startPos = GameCamera.GetOffscreenPosition(Threes.DirToId(-Threes.lastMoveDir));
		startPos -= Vector3.forward * 360f;
		// An offscreen point with y of exactly 0 is raised to the target's height, so the plaque
		// slides in level.
		if(startPos.y == 0)
			startPos.y = Threes.I.swipeTarget.position.y;
				
		flashCursor = true;
		
		bool shown = false;
		float t = 0f;
		while(t < moveTime)
		{
			t += Time.deltaTime;
			float p = t / moveTime;
			
			if(p > 0.5f)
			{
				if(!shown && !firstTime)
				{
					ShowKeyboard();
					shown = true;
				}
			}
			
			p = VoHelp.Blerp(0f,1f,VoHelp.Smooth(p),
			               0f,1.1f,0f,0.5f);
		
			plaque.position = VoHelp.FreeLerp(startPos,Threes.I.swipeTarget.position,p);
			yield return null;
		}
		
		if(firstTime)
		{
			ShowKeyboard();
			firstTime = false;
		}
	}
	
	IEnumerator FadeBlackOut()
	{		
		// Waits the same 0.5 s as MovePlaqueOut before the plaque leaves.
		yield return new WaitForSeconds(0.5f);
		
		float t = 0f;
		while(t< fadeTime)
		{
			t += Time.deltaTime;
			blackness.color.a = VoHelp.Smooth(1-t / fadeTime)*0.8f;
			blackness.Commit();
			yield return null;
		}
	}
	
	IEnumerator MovePlaqueOut()
	{
		bool playedSound = false;
		flashCursor = false;
		
		yield return new WaitForSeconds(0.5f);
	
		float t = 0f;
		while(t<moveTime*1.5f)
		{
			t += Time.deltaTime;
			float p = t / (moveTime*1.5f);
						
			p = VoHelp.Blerp(0f,1f,VoHelp.Smooth(p),
			               -0.1f,0f,0.5f,0f);
			
			if(p > 0.6f && !playedSound)
			{
				playedSound = true;
				VoAudio.Play(Threes.I.sound.spawn,1f,true);
			}
		
			plaque.position = VoHelp.FreeLerp(Threes.I.swipeTarget.position,plaqueExit.position,p);
			yield return null;
		}
		
		// The next menu is activated only after the "x2Menus" async load finishes and gets this
		// menu as the one to deactivate; Deactivate itself runs right after the callback is
		// registered.
		Loader.I.WaitForAsyncLoad("x2Menus",
			delegate
		    {
				MoreMasterMenu.Load().Activate(this);
			}
		);
		Deactivate();
	}
	
	IEnumerator FlashCursor()
	{
		while(flashCursor)
		{
			yield return new WaitForSeconds(0.5f);
			// The cursor only lights while another character fits, blinking on a 1 s cycle.
			if(text.Length < maxCharacters)
			{
				cursor.SetAlpha(1f);
			}
			yield return new WaitForSeconds(0.5f);
			cursor.SetAlpha(0f);
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		// Right-to-left text: the cursor goes just left of the text's left end, at maxWidth −
		// width − 10 (maxWidth 500, width 200 → 290).
		if(Localizer.I.GetCurrentLanguage() == Language.Arabic) {
			cursor.transform.localPosition = field.transform.localPosition + Vector3.right * field.maxWidth + Vector3.left * (field.width + 10f);
		} else {
			cursor.transform.localPosition = field.transform.localPosition + Vector3.right * field.width;
		}
		
		SetTextField(text);

		if (activated && Input.GetKeyDown(KeyCode.Escape) && !GameCamera.moving) {
			Done();
		}
	}
	
	private void SetText(string t)
	{
		// Semicolons are removed ("a;b" → "ab"), the result is cut to maxCharacters (a
		// 20-character name keeps 16), and only then cleaned.
		string[] s = t.Split(";"[0]);
		t = string.Join(string.Empty,s);
		text = (t.Length>maxCharacters)?t.Substring(0,maxCharacters):t;

		text = VoHelp.CleanString(text);
		SetTextField(text);
	}

	private void SetTextField(string t)
	{
		// An empty name clears the field instead of looking up a translation.
		if(t.Length == 0)
		{
			fieldLocalized.ClearField();
			return;
		}
		fieldLocalized.SetTranslation(t);
	}

	private void ShowKeyboard()
	{				
		if (TouchScreenKeyboard.isSupported && !Application.isEditor) {

            keyboardDeployed = true;
			keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, false, false);

			keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, false, false);
			Debug.Log("Show keyboard");
		} 
	}
	
	private void Done()
	{
		if(gone)
			return;
		gone = true;
		Debug.Log("Done!!");

		if (TouchScreenKeyboard.isSupported && !Application.isEditor && keyboard != null) {
			keyboard.active = false;
			keyboard = null;
			Debug.Log("KEYBOARD: Hide KEYBOARD");
		}
		
		VoRemember.String("Name"+VoDevices.localId,text);
		VoRemember.String("NameRecent",text);
		
		Threes.SaveScore();
		
		StartCoroutine(FadeBlackOut());
		StartCoroutine(MovePlaqueOut());
	}
	
	private void OnGUI()
	{
		// mobile
		if (TouchScreenKeyboard.isSupported && !Application.isEditor) {
			// Until ShowKeyboard has run, nothing is polled.
			if(keyboardDeployed)
            {
				// A null keyboard, or kCycleGames being set, ends entry.
				if (keyboard != null && !Threes.kCycleGames) {
					// A finished or dismissed keyboard ends entry; otherwise its text is mirrored
					// every GUI pass.
					if (keyboard.done || !keyboard.active) {
						Debug.Log("keyboard done");
						Done();
					}
					else
						SetText(keyboard.text);
				}
				else {
					Debug.Log("keyboard null");
					Done();
				}
			}

		} else {

			Event e = Event.current;
			if(e != null && e.isKey)
			{
				if(e.type == EventType.KeyDown && e.keyCode == KeyCode.Backspace && text.Length > 0)
				{
					SetText(text.Substring(0,text.Length-1));
				}
				else if(e.type == EventType.KeyDown && e.keyCode == KeyCode.Return)
				{
					Done();
				}
				else if(e.type == EventType.KeyDown && e.keyCode == KeyCode.None)
				{
					text += e.character;
					SetText(text);
				}
			}
		}
	}
}
