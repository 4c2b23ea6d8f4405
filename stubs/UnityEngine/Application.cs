// Stand-in for the Unity engine (Application, Time, Debug, Screen and their enums): plain values, simulated time.
using System;

namespace UnityEngine;

public enum NetworkReachability {
	NotReachable, ReachableViaLocalAreaNetwork = 2
}

public enum ThreadPriority {
	BelowNormal = 1, High = 4
}

public enum ScreenOrientation {
	Portrait = 1, LandscapeLeft = 3
}

public static class Application {
	public static bool isPlaying {
		get { return true; }
	}

	public static bool isEditor {
		get { return false; }
	}

	/// <summary>
	/// Always reports a local-network connection here, whereas Unity reports the device's actual
	/// connection state.
	/// </summary>
	public static NetworkReachability internetReachability {
		get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	public static int targetFrameRate { get; set; } = -1;
	public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

	public static void LoadLevelAdditive(string name) {
		Action build = EngineHost.SceneBuilder(name);
		if (build != null) build();
	}

	public static AsyncOperation LoadLevelAdditiveAsync(string levelName) {
		Action build = EngineHost.SceneBuilder(levelName);
		if (build == null) return null;
		var op = new AsyncOperation { activate = build, startFrame = Time.frameCount };
		Engine.pendingLoads.Add(op);
		return op;
	}

	/// <summary>
	/// Only prints the address here; Unity hands it to the system to open.
	/// </summary>
	public static void OpenURL(string url) {
		Console.WriteLine("OpenURL: " + url);
	}}

public static class Time {
	internal static double s_time, s_unscaledTime;

	public static float time {
		get { return (float)s_time; }
	}

	public static float realtimeSinceStartup {
		get { return (float)s_unscaledTime; }
	}

	public static float deltaTime { get; private set; }
	public static float unscaledDeltaTime { get; private set; }
	public static float fixedDeltaTime { get; set; } = 1 / 60f;
	public static float timeScale { get; set; } = 1;
	public static int frameCount { get; private set; }

	/// <summary>
	/// Every frame lasts exactly 1/60 s here, so deltaTime, time and realtimeSinceStartup are
	/// simulated; Unity measures real elapsed time.
	/// </summary>
	internal static void Advance() {
		frameCount++;
		unscaledDeltaTime = 1 / 60f;
		deltaTime = unscaledDeltaTime * timeScale;
		s_time += timeScale / 60.0;
		s_unscaledTime += 1 / 60.0;
	}

	internal static void Reset() {
		s_time = s_unscaledTime = 0;
		deltaTime = unscaledDeltaTime = 0;
		fixedDeltaTime = 1 / 60f;
		timeScale = 1;
		frameCount = 0;
	}
}

public static class Debug {
	public static bool isDebugBuild {
		get { return EngineHost.isDebugBuild; }
	}

	public static void Log(object message) {
		Console.WriteLine(message);
	}

	public static void LogError(object message) {
		Console.Error.WriteLine(message);
	}

	public static void LogError(object message, Object context) {
		Console.Error.WriteLine(message);
	}

	public static void LogException(Exception exception) {
		Console.Error.WriteLine(exception);
	}
}

public static class Screen {
	internal static int s_width = 640, s_height = 1136;
	internal static float s_dpi = 326;

	public static int width {
		get { return s_width; }
	}

	public static int height {
		get { return s_height; }
	}

	public static float dpi {
		get { return s_dpi; }
	}

	public static bool fullScreen { get; set; } = true;
	public static bool autorotateToPortrait { get; set; } = true;
	public static bool autorotateToPortraitUpsideDown { get; set; } = true;
	public static bool autorotateToLandscapeLeft { get; set; } = true;
	public static bool autorotateToLandscapeRight { get; set; } = true;
	public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
}
