/*
 * Lays out a string one character per child TextMesh, measuring and placing each character itself
 * so it can control spacing, wrapping, fit-to-width scaling, inline colours and sprites, and
 * Arabic line order. MakeTexts keeps a pool of maxCharacters children in the parallel tmesh,
 * ttrans and tgo arrays, and colors is keyed by the same character index. LateUpdate compares the
 * settings against the old* snapshot: a change to maxCharacters or characterSize, or a set
 * forceUpdate, rebuilds the pool, while a change to spacing, text or maxWidth only relays it out.
 * UpdateText strips colour and sprite tags, measures lines and wrap points, scales to fit, then
 * positions the slots.
 */
using UnityEngine;

[ExecuteInEditMode]

public class LetterSpacer : MonoBehaviour
{
    
    
    /// <summary>
    /// Size of the character pool and a cap on how many characters of the parsed text are laid out;
    /// characters past it are not drawn.
    /// </summary>
    [Range(1, 128)]
    public int maxCharacters = 16;
    [MultilineAttribute]
    public string text;
    /// <summary>
    /// Multiplied into each TextMesh's characterSize, the width of a space (spaceSize *
    /// characterSize), the sprite scale and the vertical offset.
    /// </summary>
    public float characterSize;
    public Font font;
    public float letterSpacing;
    public float offset;
    public float yOffset;
    public float spaceSize = 4f;
    /// <summary>
    /// With wrap set, lines break at a space once they pass this width; without wrap, text wider
    /// than this is scaled down to fit. Zero turns both off.
    /// </summary>
    public float maxWidth;
    public bool wrap;
    public float lineSpacing = 1f;

    Transform trans;

    /// <summary>
    /// Parallel arrays: slot i holds the TextMesh, Transform and GameObject for character i of the
    /// parsed text.
    /// </summary>
    public TextMesh[] tmesh;
    public Transform[] ttrans;
    public GameObject[] tgo;

    public bool centeredVertically;

    /// <summary>
    /// Widest measured line after fit scaling, written by UpdateText.
    /// </summary>
    [System.NonSerialized]
    public float width;

    /// <summary>
    /// Makes the next LateUpdate rebuild the pool and the layout and skips the first-time early
    /// returns; UpdateText clears it.
    /// </summary>
    [System.NonSerialized]
    public bool forceUpdate = false;

    /// <summary>
    /// Snapshot of the settings used by the last build, compared in LateUpdate to detect edits.
    /// </summary>
    int oldMaxCharacters;
    float oldLetterSpacing;
    float oldCharacterSize;
    float oldSpaceSize;
    float oldMaxWidth;
    string oldText;

    float fontSize;
    
    [HideInInspector][System.NonSerialized]
    public float ySpritePositioningMultiplier = 1f;
    /// <summary>
    /// Divided by sizeMod so that, once multiplied by sizeModWidth (which includes sizeMod), this
    /// share of the line gap does not grow with sizeMod: lineSpacing 1 and sizeMod 2 give 0.5 here
    /// and 1 after scaling.
    /// </summary>
    private float useLineSpacing {
        get {
            return lineSpacing / sizeMod;
        }
    }

    /// <summary>
    /// Same cancellation of sizeMod as useLineSpacing, for the vertical offset.
    /// </summary>
    private float useYOffset {
        get {
            return yOffset / sizeMod;
        }
    }

    
    [System.NonSerialized]
    [HideInInspector]
    public bool forceRightToLeft = false;
    [System.NonSerialized]
    [HideInInspector]
    public float baseYOffset = 0f;
    [System.NonSerialized]
    [HideInInspector]
    public float baseLineSpacing = 0f;

    [System.NonSerialized]
    [HideInInspector]
    public float sizeMod = 1f;

    [HideInInspector]
    public Language language;
    [HideInInspector]
    public TwoDeeSprite[] sprites;
    [HideInInspector]
    public int[] spriteIndexes = new int[0];
    private const string COLOR_START_TAG = "[color=";
    private const string COLOR_END_TAG = "[/color]";
    private const string SPRITE_TAG = "[sprite=";

    /// <summary>
    /// Per-slot colour, resized to maxCharacters in MakeTexts and rebuilt from originalColor plus
    /// colour tags on each UpdateText.
    /// </summary>
    public Color[] colors = new Color[16];
    /// <summary>
    /// Applied to every non-space slot in UpdateText; spaces get zero alpha.
    /// </summary>
    float alpha = 1f;
    private float currentSpriteAlpha = 1f;
    /// <summary>
    /// Magenta marks it unset; Start then takes colors[0].
    /// </summary>
    public Color originalColor = Color.magenta;

    // Use this for initialization
    void Start()
    {
        // In play mode without forceUpdate this only records the sizes and keeps the serialized
        // pool.
        MakeTexts(true);
        if (originalColor == Color.magenta)
            originalColor = colors[0];
        UpdateText(true);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // These settings change the pool itself, so it is rebuilt before relayout.
        if (maxCharacters != oldMaxCharacters || oldCharacterSize != characterSize || forceUpdate)
        {
            MakeTexts();
            UpdateText();
        }
        
        // These only move characters, so the existing pool is laid out again.
        if (oldLetterSpacing != letterSpacing || oldSpaceSize != spaceSize || text != oldText || oldMaxWidth != maxWidth)
        {
            UpdateText();
        }
    }

    /// <summary>
    /// Creates, reuses or trims the pool of child TextMesh objects so its size matches
    /// maxCharacters, then assigns the font.
    /// </summary>
    void MakeTexts(bool firstTime = false)
    {
        trans = transform;
        // First run in play mode keeps the serialized pool as is.
        if (firstTime && Application.isPlaying && !forceUpdate)
        {
            oldMaxCharacters = maxCharacters;
            oldCharacterSize = characterSize;
            return;
        }
        // In edit mode every character object, from tmesh or any TextMesh child, is destroyed, so
        // the loop below recreates each slot.
        if (!Application.isPlaying)
        {
            if (tmesh != null)
            {
                for (int i = 0; i < tmesh.Length; i++)
                {
                    if (tmesh[i])
                    {
                        DestroyImmediate(tmesh[i].gameObject);
                    }
                }
            }
            foreach (Transform child in transform)
            {
                TextMesh textMesh = child.GetComponent<TextMesh>();
                if (textMesh != null)
                {
                    DestroyImmediate(textMesh.gameObject);
                }
            }
        }
        // In play mode the pool is only reshaped when missing or of the wrong size.
        if (!Application.isPlaying || tmesh == null || tmesh.Length != maxCharacters) 
        {
            int oldLength = colors.Length;
            // New colour slots take the previous last colour, or white when colors is empty.
            Color lastColor = colors.Length > 0 ? colors[colors.Length - 1] : Color.white;
            // When shrinking, the surplus objects are destroyed before Array.Resize drops their
            // references.
            if (tmesh != null && tmesh.Length > maxCharacters)
            {
                for (int i = tmesh.Length - 1; i >= maxCharacters; i--)
                {
                    if (tmesh == null)
                        continue;
                    if (!Application.isPlaying)
                    {
                        if (tmesh[i] && tmesh[i].gameObject)
                            DestroyImmediate(tmesh[i].gameObject);
                    }
                    else
                        Destroy(tmesh[i].gameObject);
                }
            }
            if (tmesh == null)
            {
                tmesh = new TextMesh[maxCharacters];
                ttrans = new Transform[maxCharacters];
                tgo = new GameObject[maxCharacters];
            }
            else
            {
                // Array.Resize keeps the existing slots; the added ones are null and get filled
                // below.
                System.Array.Resize(ref tmesh, maxCharacters);
                System.Array.Resize(ref ttrans, maxCharacters);
                System.Array.Resize(ref tgo, maxCharacters);
            }
            System.Array.Resize<Color>(ref colors, maxCharacters);

            // Only empty (or destroyed) slots get a new child object.
            for (int i = 0; i < maxCharacters; i++)
            {
                if (tmesh[i] != null)
                    continue;

                GameObject tempTMesh = new GameObject("Character", new System.Type[] { typeof(TextMesh) });
                tempTMesh.transform.parent = trans;
                tempTMesh.transform.localScale = Vector3.one;
                tmesh[i] = (tempTMesh.GetComponent(typeof(TextMesh)) as TextMesh);
                tmesh[i].richText = false;
                ttrans[i] = tmesh[i].transform;
                tgo[i] = tempTMesh;

                for (int c = oldLength; c < maxCharacters; c++)
                {
                    colors[c] = lastColor;
                }
            }
        }

        // Assigns font and its material to every slot.
        UpdateFont();

        oldMaxCharacters = maxCharacters;
        oldCharacterSize = characterSize;
    }

    void UpdateFont()
    {
        // With an empty pool there is nothing to assign.
        if (maxCharacters == 0) return;

        // A missing first object triggers a pool rebuild first.
        if (!tmesh[0])
            MakeTexts();

        for (int i = 0; i < tmesh.Length; i++)
        {
            tmesh[i].font = font;
            tmesh[i].GetComponent<Renderer>().material = font.material;
        }
    }

    /// <summary>
    /// Runs three passes over the parsed text: measure line widths and wrap points, set text,
    /// colour and scaled size per slot, then position each slot and sprite.
    /// </summary>
    void UpdateText(bool firstTime = false)
    {
        // First run in play mode keeps the serialized layout and only snapshots the settings.
        if (firstTime && Application.isPlaying && !forceUpdate)
        {
            oldText = text;
            oldLetterSpacing = letterSpacing;
            oldSpaceSize = spaceSize;
            oldMaxWidth = maxWidth;
            return;
        }
        forceUpdate = false;
        string parseText = text;
        
        // Every slot is reset to originalColor before colour tags apply their ranges, so colours
        // from earlier text never carry over.
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = originalColor;
        }
        // Colour ranges are indexed against text that still contains sprite tags, since sprite
        // tags are removed afterwards.
        if (parseText.Contains(LetterSpacer.COLOR_START_TAG))
        {
            parseText = ParseColorTags(parseText);
        }
        // Runs on every call so sprites from earlier text are destroyed even when no tag remains.
        parseText = ParseSpriteTags(parseText);
        float newOffset = offset;

        // Arabic text is reshaped, letterSpacing is overwritten with -0.2, and the alignment is
        // mirrored when wrapping or forced right-to-left.
        if (language == Language.Arabic)
        {
            parseText = ArabicSupport.ArabicFixer.Fix(parseText);
            letterSpacing = -0.2f;
            
            if ((wrap && maxWidth > 0f) || forceRightToLeft == true)
            {
                newOffset *= -1;
            }
        }

        // One width per visual line; hard newlines and wrap points both append an entry, and
        // fNewLine indexes the current one.
        float[] fullLineWidth = new float[1];
        int textLength = parseText.Length;
        int fNewLine = 0;//first new line for max width
        
        float tallestCharacter = 0f;

        // Index of the last space on the current line, or -1 when there is none, in which case a
        // long word is never broken.
        int currentWrapIndex = -1;

        int[] wrapCharacterIndexes = new int[0];
        int wrapCharacterIndexesLength = 0;

        // Width and character count of the word since the last space, used to take it back off the
        // line when wrapping.
        float currentWordWidth = 0f;
        int currentWordSize = 0;

        int spriteCursor = 0;//y letters check always
        width = 0f;
        fullLineWidth[0] = 0f;
        int spriteCharacterIndex = 0;
        for (int i = 0; i < textLength && i < maxCharacters; i++)
        {
            // A newline starts a zero-width line and forgets the wrap candidate.
            if (parseText[i] == "\n"[0])
            {
                fNewLine += 1;
                System.Array.Resize<float>(ref fullLineWidth, (fNewLine + 1));
                fullLineWidth[fNewLine] = 0f;
                currentWrapIndex = -1;
                continue;
            }

            // A sprite takes the slot at its recorded index, even if that character is a space.
            bool usingSprite = spriteCharacterIndex < spriteIndexes.Length && spriteIndexes[spriteCharacterIndex] == i;
            bool isSpace = parseText[i] == " "[0] && !usingSprite;
            
          
            if (isSpace)
            {
                currentWordWidth = 0f;
                currentWordSize = 0;
                currentWrapIndex = i;
            }

            // Spaces are drawn as "~", which the later passes and SetAlpha/SetColor test for, and
            // are hidden with zero alpha.
            tmesh[i].text = isSpace ? "~" : parseText[i] + string.Empty;
            tmesh[i].characterSize = characterSize;

            float spacedWidth = 0f;
            if (usingSprite)
            {
                spacedWidth = sprites[spriteCharacterIndex].GetComponent<Renderer>().bounds.size.x;
            }
            else
            {
                // Renderer bounds are in world units, so dividing by localScale.x gives local
                // width: bounds 0.5 at scale 2 gives 0.25 plus letterSpacing.
                spacedWidth = letterSpacing + (isSpace ? spaceSize * characterSize : tmesh[i].GetComponent<Renderer>().bounds.size.x / trans.localScale.x);
            }

            fullLineWidth[fNewLine] += spacedWidth;
            if (!isSpace)
            {
                currentWordWidth += spacedWidth;
                currentWordSize += 1;
            }

            // Wraps only when a non-space pushes the line past maxWidth and the line already has a
            // space. Example, maxWidth 5, each character width 1, "ab cde": the "e" makes 6, the
            // space at 2 is recorded, the line drops to 3, i goes back to 2 and the loop's
            // increment restarts at "c" on the next line.
            if (!isSpace && currentWrapIndex != -1 && wrap && maxWidth > 0f && fullLineWidth[fNewLine] > maxWidth) {
                System.Array.Resize<int>(ref wrapCharacterIndexes, wrapCharacterIndexesLength + 1);
                wrapCharacterIndexes [ wrapCharacterIndexesLength ] = currentWrapIndex;
                wrapCharacterIndexesLength += 1;

                //remove the current word
                fullLineWidth [ fNewLine ] -= currentWordWidth;

                //move the character index so we repeat the current word
                i -= currentWordSize;

                //add a new line
                fNewLine += 1;
                System.Array.Resize<float>(ref fullLineWidth, (fNewLine + 1));
                fullLineWidth [ fNewLine ] = 0f;
                currentWrapIndex = -1;
            } else {
                // Characters that triggered a wrap are measured again on the next line, so only
                // kept characters count toward width and height.
                tallestCharacter = Mathf.Max(tallestCharacter, tmesh[i].GetComponent<Renderer>().bounds.size.y / trans.localScale.y);
                width = Mathf.Max(width, fullLineWidth[fNewLine]);
            }

            if (usingSprite)
            {
                spriteCharacterIndex += 1;
            }
            
            
        }

        int lineCount = fNewLine + 1;
        // The factor is 1 unless not wrapping and the widest line exceeds maxWidth; then it
        // shrinks: maxWidth 8 and width 10 give 0.8, times sizeMod.
        float sizeModWidth = ((maxWidth == 0f || wrap || width < maxWidth) ? 1f : (maxWidth/width))*sizeMod;
        width *= sizeModWidth;

        for (int i = 0; i < fNewLine+1; i++)
        {
            fullLineWidth[i] *= sizeModWidth;
        }
        fNewLine = 0;

        // Second pass: sets text, names, colours and scaled size; newline slots are emptied and
        // hold no character.
        for (int i = 0; i < textLength && i < maxCharacters; i++)
        {
            if (parseText[i] == "\n"[0])
            {

            tmesh[i].text = string.Empty;
            tmesh[i].name = i + "return";
            fNewLine += 1;
            continue;
            }

            bool isSpace = parseText[i] == " "[0];
            tmesh[i].text = isSpace ? "~" : parseText[i] + string.Empty;
            tmesh[i].name = i + string.Empty + parseText[i];
            colors[i].a = isSpace ? 0f : alpha;
            tmesh[i].color = colors[i];
            tgo[i].SetActive(true);

            tmesh[i].characterSize = characterSize * sizeModWidth;
            
            // Takes the larger of the first-pass height and the height at the scaled size.
            tallestCharacter = Mathf.Max(tallestCharacter, tmesh[i].GetComponent<Renderer>().bounds.size.y / trans.localScale.y);
        }

        // Slots past the text are emptied and deactivated.
        for (int i = textLength; i < maxCharacters; i++)
        {
            tmesh[i].text = string.Empty;
            tmesh[i].name = "_";
            tgo[i].SetActive(false);
        }

        int[] arabicLineMappings = GetArabicLineMappings(parseText, wrapCharacterIndexes);

        fNewLine = 0;
        int wrapCursor = 0;
        Vector3 pos = -Vector3.right * fullLineWidth[fNewLine] * (0.5f - newOffset * 0.5f);
        if (language == Language.Arabic)
        {
            if ((wrap || forceRightToLeft == true))
            {
                // Uses the unflipped offset, shifting the start by offset * maxWidth.
                pos += offset * maxWidth * Vector3.right;
            }
        }
        
        if (centeredVertically)
        {
            float lineMod = (0.5f * lineCount);
            // Line k sits at y = (lineCount / 2 - k) times line height; with 3 lines and line
            // height 1, lines are at 1.5, 0.5 and -0.5.
            pos.y -= (fNewLine - lineMod) * tallestCharacter * (baseLineSpacing + useLineSpacing) * sizeModWidth;
        }

        pos += Vector3.up * (baseYOffset + useYOffset) * characterSize * sizeModWidth;

        if (language == Language.Arabic)
        {
            if (arabicLineMappings.Length > 0)
            {
                // Arabic text puts the first measured line on its mapped row.
                pos -= Vector3.up * tallestCharacter * arabicLineMappings[fNewLine] * (baseLineSpacing + useLineSpacing) * sizeModWidth;
            }
        }

        spriteCursor = 0;

        
        // Third pass: places each slot at pos, then advances pos by its width.
        for (int i = 0; i < textLength && i < maxCharacters; i++)
        {
            bool usingSprite = (spriteCursor < spriteIndexes.Length && spriteIndexes[spriteCursor] == i);
            // wrapCursor walks wrapCharacterIndexes in ascending order, like spriteCursor.
            bool usingWrap = wrapCursor < wrapCharacterIndexes.Length && wrapCharacterIndexes[wrapCursor] == i;

            // The character at a wrap point (the recorded space) is not placed; pos moves to the
            // start of the next line.
            if (parseText[i] == "\n"[0] || usingWrap)
            {
                fNewLine += 1;
                pos = -Vector3.right * fullLineWidth[fNewLine] * (0.5f - newOffset * 0.5f);
                if (language == Language.Arabic)
                {
                    if ((wrap || forceRightToLeft == true))
                    {
                        pos += offset * maxWidth * Vector3.right;
                    }
                }

                // Arabic text maps the measured line to its visual row.
                int arabicFNewLine = fNewLine;
                if (language == Language.Arabic)
                {
                    if (arabicLineMappings.Length > 0)
                    {
                        arabicFNewLine = arabicLineMappings[fNewLine];
                    }
                }
                if (centeredVertically)
                {
                    float lineMod = (0.5f * lineCount);

                    if (arabicFNewLine < lineMod)
                    {
                        pos.y -= (arabicFNewLine - lineMod) * tallestCharacter * (baseLineSpacing + useLineSpacing) * sizeModWidth;
                    }
                    else
                    {
                        pos.y -= (arabicFNewLine - lineMod) * tallestCharacter * (baseLineSpacing + useLineSpacing) * sizeModWidth;
                    }
                }

                pos += Vector3.up * (baseYOffset + useYOffset) * characterSize * sizeModWidth;
                if (!centeredVertically)
                {
                    // Without centring, row k drops k * tallestCharacter * spacing * sizeModWidth:
                    // tallest 0.5, spacing 1 and factor 1 put row 2 at y = -1 plus the offset.
                    pos -= Vector3.up * tallestCharacter * arabicFNewLine * (baseLineSpacing + useLineSpacing) * sizeModWidth;
                }

                if (usingWrap)
                {
                    wrapCursor += 1;
                }
                
                continue;
            }
            
            ttrans[i].localPosition = pos;
            ttrans[i].localRotation = Quaternion.identity;

            if (usingSprite)
            {
                //Sprite Positioning
                Vector3 spritePos = pos;
                // The sprite shares the character's x; its y is the local y of that slot's
                // renderer centre times ySpritePositioningMultiplier, plus baseYOffset.
                spritePos.y = transform.InverseTransformPoint(tmesh[i].GetComponent<Renderer>().bounds.center).y * ySpritePositioningMultiplier + baseYOffset;
                sprites[spriteCursor].trans.localPosition = spritePos;
                sprites[spriteCursor].trans.localRotation = Quaternion.identity;
            }

            float rotation = trans.rotation.eulerAngles.z * Mathf.Deg2Rad;
            // Projects the world bounds onto the object's rotated x axis and divides by the
            // matching scale to get local width: at 0 degrees this is bounds.x / scale.x, at 90
            // degrees bounds.y / scale.y.
            float length = Mathf.Abs(Mathf.Cos(rotation) * tmesh[i].GetComponent<Renderer>().bounds.size.x +
                                Mathf.Sin(rotation) * tmesh[i].GetComponent<Renderer>().bounds.size.y);
            length /= Mathf.Abs(Mathf.Cos(rotation) * trans.localScale.x + Mathf.Sin(rotation) * trans.localScale.y);
            

            if (usingSprite)
            {
                // A sprite advances by its width plus scaled letterSpacing and one space width.
                pos += Vector3.right * (sprites[spriteCursor].GetComponent<Renderer>().bounds.size.x
                    + letterSpacing * sizeModWidth + spaceSize * characterSize * sizeModWidth);

                spriteCursor++;

                if (tmesh[i].text != "~")
                {
                    // The character at the sprite's index is processed again, now as a plain
                    // character placed after the sprite; a space there is absorbed by the sprite.
                    i--; //letter compensation for sprites
                }
            }
            else
            {
                // A space advances by its scaled width and a character by its projected length,
                // each plus scaled letterSpacing.
                pos += Vector3.right * ((tmesh[i].text == "~" ? spaceSize * characterSize * sizeModWidth : length) + letterSpacing * sizeModWidth);
            }
        }
        
        if (!Application.isPlaying)
        {
            // Edit mode reassigns the font after layout.
            UpdateFont();
        }

        oldText = text;
        oldLetterSpacing = letterSpacing;
        oldSpaceSize = spaceSize;
        oldMaxWidth = maxWidth;
    }

    /// <summary>
    /// Repeatedly takes the first start tag, removes it, finds the first end tag in the remaining
    /// text, colours the slots between them and removes the end tag. Example:
    /// "ab[color=0xFF0000]cd[/color]e" becomes "abcde" with slots 2 and 3 red and slot 4 given slot
    /// 2's previous colour.
    /// </summary>
    string ParseColorTags(string parseText)
    {
        int newIndex = 0;
        while (newIndex != -1)
        {
            newIndex = parseText.IndexOf(COLOR_START_TAG);
            if (newIndex == -1) {
                break;
            }

            int thisIndex = newIndex;
            newIndex += COLOR_START_TAG.Length;
           

            Color forcedColor = Color.white;

            // The hex form takes exactly six digits and one closing bracket; each channel is
            // divided by 255, so FF gives 1.
            if (parseText.Substring(newIndex, 2) == "0x")
            {
                newIndex += 2;
                float r = System.Convert.ToInt32(parseText.Substring(newIndex, 2), 16);
                newIndex += 2;
                float g = System.Convert.ToInt32(parseText.Substring(newIndex, 2), 16);
                newIndex += 2;
                float b = System.Convert.ToInt32(parseText.Substring(newIndex, 2), 16);
                newIndex += 3;
                forcedColor = new Color(r/255f, g/255f, b/255f, 1);

                parseText = parseText.Remove(thisIndex, (newIndex-thisIndex));
            }
            else
            {
                // A named colour runs to the next "]" and is matched against the ThreesColor
                // names; an unmatched name stays white.
                int endIndex = parseText.Substring(newIndex).IndexOf("]");
                if (endIndex == -1)
                    break;
                string colorName = parseText.Substring(newIndex, endIndex);
                string[] colorNames = System.Enum.GetNames(typeof(ThreesColor));
                for (int i = 0; i < colorNames.Length; i++)
                {
                    if (colorNames[i] != colorName)
                        continue;

                    forcedColor = PaletteColors.GetColor ( (ThreesColor)i );
                }

                parseText = parseText.Remove(thisIndex, COLOR_START_TAG.Length + endIndex+ 1);
            }

            int nextColorIndex = parseText.IndexOf(COLOR_END_TAG);
            
            // Ranges that start or end past the pool, or have no end tag, are not applied, and
            // parsing stops there.
            if (nextColorIndex >= maxCharacters || nextColorIndex == -1)
                break;
            if (thisIndex >= maxCharacters)
                break;

            Color currentColor = colors[thisIndex];
            for (int i = thisIndex; i < nextColorIndex; i++)
            {
                colors[i] = forcedColor;
            }

            // The slot right after the range takes back the colour the range's first slot had.
            colors[nextColorIndex] = currentColor;

            parseText = parseText.Remove(nextColorIndex, COLOR_END_TAG.Length);
        }

        // Arabic colours are mirrored within lines to follow the reshaped text: with no newline,
        // "abc" gives slot 0 colour 2 and slot 2 colour 0.
        if (language == Language.Arabic)
        {
            int lineCounter = 0;
            int nextIndex = parseText.IndexOf("\n");
            if (nextIndex == -1)
                nextIndex = parseText.Length - 1;
            
            Color[] newColors = new Color[colors.Length];
            for (int i = 0; i < parseText.Length; i++)
            {
                if (i > nextIndex){
                    lineCounter = nextIndex;
                    nextIndex = parseText.IndexOf("\n", i);
                    if (nextIndex == -1)
                        nextIndex = parseText.Length - 1;
                }

                int colorIndex = nextIndex - (i - lineCounter);
                newColors[i] = colors[colorIndex];
            }
            colors = newColors;
        }

        return parseText;
    }


    /// <summary>
    /// Destroys every sprite from the last call and empties both arrays, then creates one
    /// TwoDeeSprite child for each "[sprite=atlas:texture]" tag and records its index. Every tag is
    /// removed from the text; one without exactly one colon gets no sprite.
    /// </summary>
    string ParseSpriteTags(string parseText)
    {
        if (sprites != null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                if (!Application.isPlaying)
                {
                    if (sprites[i] != null)
                    {
                        DestroyImmediate(sprites[i].gameObject);
                    }
                }
                else if (sprites[i] != null)
                {
                    Destroy(sprites[i].gameObject);
                }
            }
            System.Array.Resize(ref sprites, 0);
        }
        if (spriteIndexes != null)
        {
            System.Array.Resize(ref spriteIndexes, 0);
        }

        if (!parseText.Contains(SPRITE_TAG))
            return parseText;


        int spriteCounter = 0;
        int newIndex = 0;
        while (newIndex != -1)
        {
            newIndex = parseText.IndexOf(SPRITE_TAG);
            if (newIndex == -1)
            {
                break;
            }

            int thisIndex = newIndex;
            newIndex += SPRITE_TAG.Length;
            // The identifier runs to the first "]" after the tag.
            string spriteIdentifier = parseText.Substring(newIndex, parseText.IndexOf("]", newIndex) - newIndex);
            string[] splitIdentifier = spriteIdentifier.Split(':');
            newIndex += spriteIdentifier.Length + 1;

            if (splitIdentifier.Length == 2)
            {
                if (sprites.Length <= spriteCounter)
                {
                    System.Array.Resize(ref sprites, spriteCounter + 1);
                }

                if (spriteIndexes.Length <= spriteCounter)
                {
                    System.Array.Resize(ref spriteIndexes, spriteCounter + 1);
                }

                if (sprites[spriteCounter] == null)
                {
                    GameObject tempSprite = new GameObject("Sprite", new System.Type[] { typeof(TwoDeeSprite) });
                    tempSprite.transform.parent = trans;
                    tempSprite.transform.localScale = Vector3.one;
                    sprites[spriteCounter] = tempSprite.GetComponent<TwoDeeSprite>();
                }

                spriteIndexes[spriteCounter] = thisIndex;

                sprites[spriteCounter].alignX = TwoDeeAlign.POSITIVE;
                // Sprites are scaled to a fifth of characterSize.
                sprites[spriteCounter].scaleX = characterSize * 0.2f;
                sprites[spriteCounter].scaleY = characterSize * 0.2f;
                sprites[spriteCounter].SetAtlas(splitIdentifier[0]);
                sprites[spriteCounter].SetTexture(splitIdentifier[1]);
                sprites[spriteCounter].SaveStringValues();
                sprites[spriteCounter].LoadStringValues();
                sprites[spriteCounter].UpdateMesh(false);


                Color tempColor = sprites[spriteCounter].color;
                // Carries the last SetAlpha value onto sprites that are created later.
                tempColor.a = currentSpriteAlpha;
                sprites[spriteCounter].color = tempColor;

                sprites[spriteCounter].Commit();
                sprites[spriteCounter].UpdateMesh(false);

                sprites[spriteCounter].gameObject.name = thisIndex + "Sprite";

                spriteCounter++;
            }

            parseText = parseText.Remove(thisIndex, (newIndex - thisIndex));

        }


        return parseText;
    }

    /// <summary>
    /// Destroys the pooled characters and any other TextMesh child; Destroy is used in play mode
    /// and DestroyImmediate in the editor.
    /// </summary>
    void ClearTMesh()
    {
        if (tmesh != null) {
            for (int i = 0; i < tmesh.Length; i++)
            {
                if (tmesh[i])
                {
                    if (!Application.isPlaying)
                        DestroyImmediate(tmesh[i].gameObject);
                    else
                        Destroy(tmesh[i].gameObject);
                }
            }
        }
        foreach (Transform child in transform) 
        {
            TextMesh textMesh = child.GetComponent<TextMesh>();
            if (textMesh != null)
            {
                if (!Application.isPlaying)
                    DestroyImmediate(textMesh.gameObject);
                else
                    Destroy(textMesh.gameObject);
            }
        }
    }

    /// <summary>
    /// For Arabic, maps each measured line to its visual row so wrapped segments of one hard line
    /// stack in reverse. One hard line with two wrap points inside it gives [2, 1, 0], so its first
    /// segment is drawn lowest; a following unwrapped hard line then maps to 3.
    /// </summary>
    int[] GetArabicLineMappings(string textToDisplay, int[] forcedNewLines) { 
        int[] arabicLineMappings = new int[0];
        
        if (language == Language.Arabic)
        {
            int arabicR = 0;
            // Start index into forcedNewLines, advanced past wrap points already assigned to
            // earlier hard lines.
            int illiterateNewLines = 0;
            string[] splitString = textToDisplay.Split('\n');
            int totalTextSize = 0;
            for (int i = 0; i < splitString.Length; i++)
            {
                int textSize = totalTextSize + splitString[i].Length;
                int newLines = 0;

                
                for (int j = illiterateNewLines; j < forcedNewLines.Length; j++)
                {
                    // Only wrap points strictly inside this hard line's character range count.
                    if (forcedNewLines[j] > totalTextSize && forcedNewLines[j] < textSize)
                    {
                        newLines += 1;
                    }
                }

                int ir = 0;

                int thisLine = arabicR;
                for (int j = illiterateNewLines; j < forcedNewLines.Length; j++)
                {
                    if (forcedNewLines[j] > totalTextSize && forcedNewLines[j] < textSize)
                    {
                        System.Array.Resize<int>(ref arabicLineMappings, arabicLineMappings.Length + 1);
                        int newLine = thisLine + (newLines - ir);
                        arabicLineMappings[arabicR] = newLine;
                        arabicR += 1;
                        ir += 1;
                        illiterateNewLines+=1;
                    }
                }

                System.Array.Resize<int>(ref arabicLineMappings, arabicLineMappings.Length + 1);
                arabicLineMappings[arabicR] = thisLine;
                arabicR += 1;
                // The newline that ends the hard line takes an index too.
                totalTextSize += splitString[i].Length + 1;
            }
        }

        return arabicLineMappings;
    }
    
    /// <summary>
    /// The pool is recreated the next time MakeTexts runs.
    /// </summary>
    public void ForceRebuild()
    {
        ClearTMesh();
        tmesh = null;
    }

    /// <summary>
    /// Lays out immediately; since UpdateText snapshots oldText, LateUpdate sees no change
    /// afterwards.
    /// </summary>
    public void SetText(string text)
    {
        this.text = text;
        UpdateText();
    }
    
    /// <summary>
    /// Changes alpha without relayout: non-space slots keep their colour with the new alpha, spaces
    /// become clear, and sprites get the alpha too.
    /// </summary>
    public void SetAlpha(float a)
    {
        alpha = a;
        int textLength = text.Length;
        int spritesLength = sprites.Length;

        for (int i = 0; i < textLength && i < maxCharacters; i++)
        {
            if (tmesh[i].text != "~")
            {
                Color tempColor = tmesh[i].color;
                tempColor.a = a;
                tmesh[i].color = tempColor;
            }
            else
            {
                tmesh[i].color = Color.clear;
            }
        }

        // Stored so that sprites created by later UpdateText calls keep the fade.
        currentSpriteAlpha = a;

        for (int i = 0; i < spritesLength; i++)
        {
            Color tempColor = sprites[i].color;
            tempColor.a = a;
            sprites[i].color = tempColor;
            sprites[i].Commit();
        }
    }

    /// <summary>
    /// Returns the alpha last given to sprites; SetColor does not change it.
    /// </summary>
    public float GetAlpha()
    {
        return currentSpriteAlpha;
    }

    /// <summary>
    /// Resets every slot to the new colour with the current alpha, so colour-tag ranges are lost
    /// until the next UpdateText applies them again.
    /// </summary>
    public void SetColor(Color color)
    {
        originalColor = color;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
            colors[i].a = alpha;
        }
        int textLength = text.Length;
        int spritesLength = sprites.Length;
        for (int i = 0; i < textLength && i < maxCharacters; i++)
        {
            if (tmesh[i].text != "~")
            {
                tmesh[i].color = colors[i];
            }
            else
            {
                tmesh[i].color = Color.clear;
            }
        }

        for (int i = 0; i < spritesLength; i++)
        {
            Color tempColor = sprites[i].color;
            tempColor.a = alpha;
            sprites[i].color = tempColor;
            sprites[i].Commit();
        }
    }

    /// <summary>
    /// Takes alpha from the colour itself, colours every slot without the space test, and updates
    /// both stored alphas.
    /// </summary>
    public void SetWholeColor(Color color)
    {
        originalColor = color;
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = color;
        }
        int textLength = text.Length;
        int spritesLength = sprites.Length;
        for (int i = 0; i < textLength && i < maxCharacters; i++)
        {
            tmesh[i].color = colors[i];
        }

        for (int i = 0; i < spritesLength; i++)
        {
            Color tempColor = sprites[i].color;
            tempColor.a = color.a;
            sprites[i].color = tempColor;
            sprites[i].Commit();
        }
        alpha = color.a;
        currentSpriteAlpha = color.a;
    }

    /// <summary>
    /// Runs the rebuild path of LateUpdate at once instead of waiting for the frame.
    /// </summary>
    public void ManualUpdate()
    {
        forceUpdate = true;
        LateUpdate();
    }
    
    void OnDrawGizmos()
    {
        if (maxWidth <= 0f)
            return;

        if (maxCharacters <= 0)
            return;

        Vector3 pos = transform.position - Vector3.forward;
        float verticalLength = 100f;

        Gizmos.color = Color.white;

        Vector3 left = (pos - (Vector3.right * maxWidth * (0.5f - (offset * 0.5f))));
        Gizmos.DrawLine(left + Vector3.up * verticalLength, left - Vector3.up * verticalLength);

        Vector3 right = (pos + (Vector3.right * maxWidth * (0.5f + (offset * 0.5f))));
        Gizmos.DrawLine(right + Vector3.up * verticalLength, right - Vector3.up * verticalLength);
    }
}
