/*
 * Reports frame rate, device details and the memory held by loaded textures, audio clips and
 * meshes, either as on-screen IMGUI panels or as periodic console logs. Other code turns each
 * panel on with a Display* call that also sets its screen rect, or flips it with a Toggle* method;
 * OnGUI then draws each enabled panel on every GUI event. The three Get*MemoryData methods scan
 * the loaded objects of one type, measure each with the profiler and return name and byte-size
 * pairs sorted largest first. The totals, the panels and the console dump are all built from those
 * lists. Update drives the FPS sampler and the console heartbeat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using System;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class Diagnostics : MonoBehaviour
{
    /// <summary>
    /// Budgets are in megabytes: each panel header compares its summed size with the matching
    /// *BudgetMB value, and each listed asset is compared with the matching *MaximumMB value.
    /// </summary>
    [SerializeField]
    float textureBudgetMB = 15;
    [SerializeField]
    public float textureMaximumMB = 1;

    [SerializeField]
    float audioBudgetMB = 10;
    [SerializeField]
    float audioAssetMaximumMB = 2;

    [SerializeField]
    float meshBudgetMB = 4;
    [SerializeField]
    float meshAssetMaximumMB = 0.5f;

    /// <summary>
    /// When true, Update logs overall memory and the texture list every consoleOutputFrequency
    /// seconds.
    /// </summary>
    public bool outputToConsole;
    private bool displayFPS = false;
    private bool displayDevice = false;
    private bool displayTextures = false;
    private bool displayAudio = false;
    private bool displayMeshes = false;
    private bool displayCheats = false;

    public int fontSize = 25;
    public float consoleOutputFrequency = 5;
    /// <summary>
    /// Counts down in scaled seconds and starts at 0, so when outputToConsole is set in the
    /// inspector the first log comes on the first frame with a positive delta time.
    /// </summary>
    private float heartbeatTimer = 0;
    /// <summary>
    /// Default rects come from the screen size when the component is created, and the Display*
    /// calls replace them; Textures, Audio and Meshes share the same default position, so they
    /// overlap if shown together.
    /// </summary>
    private Rect rectFPS = new Rect(Screen.width * 0.25f, 0, Screen.width, Screen.height);
    private Rect rectDevice = new Rect(Screen.width * 0.0f, 0, Screen.width, Screen.height);
    private Rect rectTextures = new Rect(Screen.width * 0.5f, 0, Screen.width, Screen.height);
    private Rect rectAudio = new Rect(Screen.width * 0.5f, 0, Screen.width, Screen.height);
    private Rect rectMeshes = new Rect(Screen.width * 0.5f, 0, Screen.width, Screen.height);
    private Rect rectCheats = new Rect(Screen.width * 0.75f, 0, Screen.width, Screen.height);

    /// <summary>
    /// Scroll offsets are kept between GUI events so each list holds its position.
    /// </summary>
    Vector2 textureScrollPos = Vector2.zero;
    Vector2 audioScrollPos = Vector2.zero;
    Vector2 meshesScrollPos = Vector2.zero;

    #region FPS fields
    /// <summary>
    /// accum sums per-frame FPS samples, frames counts them and timeleft is what remains of the
    /// current window; fps holds the average from the last finished window.
    /// </summary>
    float accum = 0.0f;
    int frames = 0;
    float timeleft;
    float fps;
    private const float updateInterval = 0.5f;
    #endregion

    /// <summary>
    /// Optional extra GUI, drawn inside the cheats area after the built-in buttons.
    /// </summary>
    private Action callbackCheats;

    void Start()
    {
        // Without this, timeleft starts at 0 and the first window closes after a single frame.
        timeleft = updateInterval;
    }

    void Update()
    {
        // FPS is only sampled while its panel is visible, so after the panel is turned back on the
        // shown value can be stale for up to one window.
        if(displayFPS)
        {
            CalculateFPS();
        }
        if (outputToConsole)
        {
            heartbeatTimer -= Time.deltaTime;
            if (heartbeatTimer < 0)
            {
                // GetOverallMemoryUsage returns bytes, so two divisions by 1024 give megabytes;
                // for example, 6291456 bytes logs 6 MB.
                Debug.Log("Overall memory usage: " + GetOverallMemoryUsage() / 1024 / 1024 + " MB");
                OutputTextureDataToConsole();
                heartbeatTimer = consoleOutputFrequency;
            }
        }
    }

    public void DisplayDevice(bool shouldDisplay, Rect displayRect)
    {
        displayDevice = shouldDisplay;
        rectDevice = displayRect;
    }

    public void DisplayFPS(bool shouldDisplay, Rect displayRect)
    {
        displayFPS = shouldDisplay;
        rectFPS = displayRect;
    }

    public void DisplayTextures(bool shouldDisplay, Rect displayRect)
    {
        displayTextures = shouldDisplay;
        rectTextures = displayRect;
    }

    public void DisplayAudio(bool shouldDisplay, Rect displayRect)
    {
        displayAudio = shouldDisplay;
        rectAudio = displayRect;
    }

    public void DisplayMeshes(bool shouldDisplay, Rect displayRect)
    {
        displayMeshes = shouldDisplay;
        rectMeshes = displayRect;
    }

    /// <summary>
    /// The callback is stored and run on every cheats-panel GUI pass; passing null removes it.
    /// </summary>
    public void DisplayCheats(bool shouldDisplay, Rect displayRect, Action callback)
    {
        displayCheats = shouldDisplay;
        rectCheats = displayRect;
        callbackCheats = callback;
    }

    public void SetFontSize(int size)
    {
        fontSize = size;
    }

    /// <summary>
    /// Sets both the interval and the current countdown, so the first log comes one full heartbeat
    /// after this call rather than at once.
    /// </summary>
    public void OutputToConsole(bool output, float heartbeat)
    {
        outputToConsole = output;
        consoleOutputFrequency = heartbeat;
        heartbeatTimer = heartbeat;
    }

    public void ToggleDevice()
    {
        displayDevice = !displayDevice;
    }

    public void ToggleTextures()
    {
        displayTextures = !displayTextures;
    }

    public void ToggleAudio()
    {
        displayAudio = !displayAudio;
    }

    public void ToggleMeshes()
    {
        displayMeshes = !displayMeshes;
    }

    public void ToggleFPS()
    {
        displayFPS = !displayFPS;
    }

    public void ToggleCheats()
    {
        displayCheats = !displayCheats;
    }

    /// <summary>
    /// Returns bytes. Each call rescans all loaded textures, meshes and audio clips, and it leaves
    /// out the same unnamed and TextMesh entries that the lists leave out.
    /// </summary>
    public float GetOverallMemoryUsage()
    {
        float overall = GetTextureMemoryUsage() + GetMeshMemoryUsage() + GetAudioMemoryUsage();

        return overall;
    }

    public float GetTextureMemoryUsage()
    {
        var textureData = GetTextureMemoryData();
        float memoryUsage = 0;

        foreach(var textureInfo in textureData)
        {
            memoryUsage += textureInfo.Value;
        }
        return memoryUsage;
    }

    public float GetMeshMemoryUsage()
    {
        var meshdata = GetMeshMemoryData();
        float memoryUsage = 0;

        foreach (var meshInfo in meshdata)
        {
            memoryUsage += meshInfo.Value;
        }
        return memoryUsage;
    }

    public float GetAudioMemoryUsage()
    {
        var audioData = GetAudioMemoryData();
        float memoryUsage = 0;

        foreach(var audioAsset in audioData)
        {
            memoryUsage += audioAsset.Value;
        }

        return memoryUsage;
    }

    private void CalculateFPS()
    {
		// The window is timed in scaled time, while each sample uses unscaled time.
		timeleft -= Time.deltaTime;
		// Each sample is taken from the unscaled frame time, so a paused game (timeScale 0) does
		// not divide zero by zero.
		accum += 1f/Time.unscaledDeltaTime;
		++frames;

		// Interval ended - store the average and start new interval
		if( timeleft <= 0.0 )
		{
            // This is a mean of per-frame rates, not frames over elapsed time: frames of 20 ms and
            // 10 ms give samples of 50 and 100 and an average of 75, while 2 frames in 30 ms would
            // be about 66.7.
            fps = accum/frames;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
    }

    void OnGUI()
    {
        // Font sizes are written to the current GUI skin on every GUI event, so they also apply to
        // other IMGUI code that draws with that skin.
        GUI.skin.label.fontSize = fontSize;
        GUI.skin.button.fontSize = fontSize;

        // Panels are drawn in this fixed order, so where rects overlap a later panel paints over
        // an earlier one.
        if (displayFPS)
        {
            OnGUIFPS();
        }
        if (displayDevice)
        {
            OnGUIDevice();
        }
        if (displayTextures)
        {
            OnGUITextures();
        }
        if (displayAudio)
        {
            OnGUIAudio();
        }
        if (displayMeshes)
        {
            OnGUIMeshes();
        }
        if (displayCheats)
        {
            OnGUICheats();
        }
    }

    void OnGUICheats()
    {
        // The braces only group the controls placed inside the area; BeginArea and EndArea must
        // stay paired.
        GUILayout.BeginArea(rectCheats);
        {
            if(GUILayout.Button("FPS"))
            {
                ToggleFPS();
            }
            if (GUILayout.Button("Device"))
            {
                ToggleDevice();
            }
            if (GUILayout.Button("Textures"))
            {
                ToggleTextures();
            }
            if (GUILayout.Button("Meshes"))
            {
                ToggleMeshes();
            }
            if (GUILayout.Button("Audio"))
            {
                ToggleAudio();
            }
            // Unity calls OnGUI more than once per frame, for layout and then for repaint, so the
            // callback runs on each pass and must issue the same GUILayout controls every time.
            if(callbackCheats != null)
            {
                callbackCheats();
            }
        }
        GUILayout.EndArea();
    }

    void OnGUIFPS()
    {
        GUILayout.BeginArea(rectFPS);
        // Colour thresholds: below 10 FPS is red, 10 up to 30 is yellow, and 30 or more is green.
        if(fps < 10)
        {
            GUI.contentColor = Color.red;
        }
        else if (fps < 30)
        {
            GUI.contentColor = Color.yellow;
        }
        else
        {
            GUI.contentColor = Color.green;
        }

        GUILayout.Label(String.Format("{0:F2} FPS", fps));
        // contentColor is global GUI state, so it is reset to white before the next panel draws.
        GUI.contentColor = Color.white;
        GUILayout.EndArea();
    }

    void OnGUIDevice()
    {
        GUILayout.BeginArea(rectDevice);
        {
            GUILayout.Label( SystemInfo.deviceModel.ToString()+ "  ( " + SystemInfo.deviceType.ToString() + " )");
            GUILayout.Label(SystemInfo.operatingSystem.ToString());

            GUILayout.Label(SystemInfo.systemMemorySize.ToString() + " MB RAM");
            GUILayout.Label(SystemInfo.graphicsMemorySize.ToString() + " MB VRAM");
            GUILayout.Label("Screen " + Screen.width.ToString() + " x " + Screen.height);
        }
        GUILayout.EndArea();
    }

    void OnGUITextures()
    {
        // The list is rebuilt on every GUI event, so every loaded Texture2D is rescanned on each
        // pass.
        var textureData = GetTextureMemoryData();
        float memoryUsage = 0;

        foreach (var textureInfo in textureData)
        {
            memoryUsage += textureInfo.Value;
        }

        // Profiler sizes are in bytes; dividing twice by 1024 gives megabytes for the header.
        float memoryKb = memoryUsage / 1024;
        float memoryMb = memoryKb / 1024;

        GUILayout.BeginArea(rectTextures);
        {
            float percent = (memoryMb / textureBudgetMB);
            // Colour by share of the budget: 100% or more is red, over 75% is yellow, and anything
            // else is green. With the default 15 MB budget, 12 MB gives 0.8 and shows yellow.
            if (percent >= 1)
            {
                GUI.contentColor = Color.red;
            }
            else if(percent > 0.75f)
            {
                GUI.contentColor = Color.yellow;
            }
            else
            {
                GUI.contentColor = Color.green;
            }
            GUILayout.Label("Textures:" + memoryMb.ToString("0.##") + "MB / " + textureBudgetMB + "MB");

            textureScrollPos = GUILayout.BeginScrollView(textureScrollPos, "box");
            {
                foreach (var textureInfo in textureData)
                {
                    // Entries are shown in kilobytes, so the per-asset maximum is converted from
                    // MB to KB before the comparison; with textureMaximumMB at 1, a 900 KB texture
                    // gives about 0.88 and shows yellow.
                    float size = textureInfo.Value / 1024;
                    percent = size / (textureMaximumMB * 1024);

                    if (percent >= 1)
                    {
                        GUI.contentColor = Color.red;
                    }
                    else if (percent > 0.75f)
                    {
                        GUI.contentColor = Color.yellow;
                    }
                    else
                    {
                        GUI.contentColor = Color.green;
                    }

                    GUILayout.Label(textureInfo.Key + " - " + size.ToString("0.##") + "KB");
                }
            }
            GUILayout.EndScrollView();
            // The last entry's colour stays active until here, so it is reset to white for the
            // panels drawn later.
            GUI.contentColor = Color.white;
        }
        GUILayout.EndArea();
    }

    void OnGUIMeshes()
    {
        // Uses the same header, list and colour rules as the texture panel, but with the mesh
        // budget and the per-mesh maximum.
        var meshData = GetMeshMemoryData();
        float memoryUsage = 0;

        foreach(var meshInfo in meshData)
        {
            memoryUsage += meshInfo.Value;
        }

        float memoryKb = memoryUsage / 1024;
        float memoryMb = memoryKb / 1024;

        GUILayout.BeginArea(rectMeshes);
        {
            float percent = (memoryMb / meshBudgetMB);
            if (percent >= 1)
            {
                GUI.contentColor = Color.red;
            }
            else if (percent > 0.75f)
            {
                GUI.contentColor = Color.yellow;
            }
            else
            {
                GUI.contentColor = Color.green;
            }
            GUILayout.Label("Meshes:" + memoryMb.ToString("0.##") + "MB / " + meshBudgetMB + "MB");

            meshesScrollPos = GUILayout.BeginScrollView(meshesScrollPos, "box");
            {
                foreach (var meshInfo in meshData)
                {
                    // With meshAssetMaximumMB at 0.5 the limit is 512 KB, so a 600 KB mesh shows
                    // red.
                    float size = meshInfo.Value / 1024;
                    percent = size / (meshAssetMaximumMB * 1024);

                    if (percent >= 1)
                    {
                        GUI.contentColor = Color.red;
                    }
                    else if(percent > 0.75f)
                    {
                        GUI.contentColor = Color.yellow;
                    }
                    else
                    {
                        GUI.contentColor = Color.green;
                    }
                    GUILayout.Label(meshInfo.Key + " - " + size.ToString("0.##") + "KB");
                }
            }
            GUILayout.EndScrollView();
            GUI.contentColor = Color.white;
        }
        GUILayout.EndArea();
    }

    void OnGUIAudio()
    {
        // Uses the same header and list logic as the other panels, with the audio total measured
        // against audioBudgetMB.
        var audioDataArray = GetAudioMemoryData();
        float memoryUsage = 0;

        foreach(var audioData in audioDataArray)
        {
            memoryUsage += audioData.Value;
        }

        float memoryKb = memoryUsage / 1024;
        float memoryMb = memoryKb / 1024;

        GUILayout.BeginArea(rectAudio);
        {
            float percent = (memoryMb / audioBudgetMB);
            if (percent >= 1)
            {
                GUI.contentColor = Color.red;
            }
            else if (percent > 0.75f)
            {
                GUI.contentColor = Color.yellow;
            }
            else
            {
                GUI.contentColor = Color.green;
            }
            GUILayout.Label("Audio:" + memoryMb.ToString("0.##") + "MB / " + audioBudgetMB + "MB");

            audioScrollPos = GUILayout.BeginScrollView(audioScrollPos, "box");
            {
                foreach (var audioData in audioDataArray)
                {
                    float size = audioData.Value / 1024;
                    // With audioAssetMaximumMB at 2 the limit is 2048 KB; a 1600 KB clip gives
                    // about 0.78 and shows yellow.
                    percent = size / (audioAssetMaximumMB * 1024);

                    if (percent >= 1)
                    {
                        GUI.contentColor = Color.red;
                    }
                    else if (percent > 0.75f)
                    {
                        GUI.contentColor = Color.yellow;
                    }
                    else
                    {
                        GUI.contentColor = Color.green;
                    }

                    GUILayout.Label(audioData.Key + " - " + size.ToString("0.##") + "KB");
                }
            }
            GUILayout.EndScrollView();
            GUI.contentColor = Color.white;
        }
        GUILayout.EndArea();
    }

    void OutputTextureDataToConsole()
    {
        // The whole list goes into one string, so the console gets a single entry per heartbeat;
        // each size is converted from bytes to megabytes.
        string output = "TEXTURE DATA\n";
        var data = GetTextureMemoryData();

        for(int i = 0; i < data.Count; i++)
        {
            output += data[i].Key + ": " + data[i].Value / 1024 / 1024 + " MB\n";
        }
        Debug.Log(output);
    }

    void OutputTextAssetDataToConsole()
    {
        string output = "TEXTASSET DATA\n";
        // Logs only the names of the loaded TextAsset objects, without sizes.
        TextAsset[] assets = (TextAsset[])Resources.FindObjectsOfTypeAll(typeof(TextAsset));
        for (int i = 0; i < assets.Length; i++)
        {
            output += assets[i].name + "\n";
        }
        Debug.Log(output);
    }

    List<KeyValuePair<string, float>> GetTextureMemoryData()
    {
        // Resources.FindObjectsOfTypeAll returns loaded objects of the type, including assets and
        // objects that are not in the open scenes.
        Texture2D[] textureArray = (Texture2D[])Resources.FindObjectsOfTypeAll(typeof(Texture2D));
        Dictionary<string, float> textureDataDictionary = new Dictionary<string, float>();

        for (int i = 0; i < textureArray.Length; i++)
        {
            // Unnamed textures are left out of this list, and so out of every texture total.
            if (textureArray[i].name == string.Empty)
            {
                continue;
            }

            float size = 0;
            size = Profiler.GetRuntimeMemorySizeLong(textureArray[i]);
            // Appending the object's hash code keeps textures that share a name as separate
            // entries, and " (MM)" marks textures with more than one mip level.
            string key = textureArray[i].name + "_" + textureArray[i].GetHashCode();

            if(textureArray[i].mipmapCount > 1)
            {
                key += " (MM)";
            }

            textureDataDictionary.Add(key, size);
        }

        List<KeyValuePair<string, float>> resultList = new List<KeyValuePair<string, float>>();
        foreach(var data in textureDataDictionary)
        {
            resultList.Add(data);
        }

        // The comparer takes its arguments in reverse order, so the list is sorted from largest to
        // smallest.
        resultList.Sort((firstPair, nextPair) =>
        {
            return nextPair.Value.CompareTo(firstPair.Value);
        }
        );

        return resultList;
    }

    List<KeyValuePair<string, float>> GetAudioMemoryData()
    {
        // using Unity Profiler
        AudioClip[] audioArray = (AudioClip[])Resources.FindObjectsOfTypeAll(typeof(AudioClip));
        // Unlike textures, clips with empty names are kept.
        Dictionary<string, float> audioDataDictionary = new Dictionary<string, float>();

        for (int i = 0; i < audioArray.Length; i++)
        {
            float size = 0;
            size = Profiler.GetRuntimeMemorySizeLong(audioArray[i]);

            // A duplicate name gets the first free numeric suffix: three clips named "hit" become
            // "hit", "hit 1" and "hit 2", and the while loop skips any suffix already taken.
            int incrementValue = 0;
            if (audioDataDictionary.ContainsKey(audioArray[i].name))
            {
                incrementValue = 1;
                while(audioDataDictionary.ContainsKey(audioArray[i].name + " " + incrementValue))
                {
                    incrementValue++ ;
                }
            }

            string keyValue = audioArray[i].name;
            if(incrementValue > 0)
            {
                keyValue = keyValue + " " + incrementValue;
            }

            audioDataDictionary.Add(keyValue, size);
        }

        List<KeyValuePair<string, float>> resultList = new List<KeyValuePair<string, float>>();
        foreach (var data in audioDataDictionary)
        {
            resultList.Add(data);
        }

        resultList.Sort((firstPair, nextPair) =>
        {
            return nextPair.Value.CompareTo(firstPair.Value);
        }
        );

        return resultList;
    }

    List<KeyValuePair<string, float>> GetMeshMemoryData()
    {
        Mesh[] meshArray = (Mesh[])Resources.FindObjectsOfTypeAll(typeof(Mesh));
        Dictionary<string, float> meshDataDictionary = new Dictionary<string, float>();

        for (int i = 0; i < meshArray.Length; i++)
        {
            // Meshes with no name, or named "TextMesh", are left out of the list and out of the
            // mesh totals.
            if(meshArray[i].name == string.Empty)
            {
                continue;
            }

            if (meshArray[i].name == "TextMesh")
            {
                continue;
            }

            float size = 0;
            size = Profiler.GetRuntimeMemorySizeLong(meshArray[i]);

            int incrementValue = 0;
            // Duplicate names are numbered in the same way as audio clips.
            if (meshDataDictionary.ContainsKey(meshArray[i].name))
            {
                incrementValue = 1;
                while (meshDataDictionary.ContainsKey(meshArray[i].name + " " + incrementValue))
                {
                    incrementValue++;
                }
            }

            string keyValue = meshArray[i].name;
            if (incrementValue > 0)
            {
                keyValue = keyValue + " " + incrementValue;
            }

            meshDataDictionary.Add(keyValue, size);
        }

        List<KeyValuePair<string, float>> resultList = new List<KeyValuePair<string, float>>();
        foreach (var data in meshDataDictionary)
        {
            resultList.Add(data);
        }

        resultList.Sort((firstPair, nextPair) =>
        {
            return nextPair.Value.CompareTo(firstPair.Value);
        }
        );

        return resultList;
    }
}
