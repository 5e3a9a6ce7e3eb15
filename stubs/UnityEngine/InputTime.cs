// Stand-in for the Unity engine (UnityEngine): Time, Input (touches, mouse, keys, location),
// Screen, Application and their enums.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledDelta, unscaledDelta;
		internal static bool inFixedStep;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
		public static float unscaledDeltaTime { get { return unscaledDelta; } }
		public static float smoothDeltaTime { get { return scaledDelta; } }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time; } }
		public static float fixedTime { get { return time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		// Counts the host's frames (unscaled), so runs are repeatable.
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDelta = dt;
			scaledDelta = dt * timeScale;
			time += scaledDelta;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void ResetState()
		{
			scaledDelta = unscaledDelta = 0f;
			time = unscaledTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		int m_FingerId; Vector2 m_Position, m_Delta; TouchPhase m_Phase;
		// Not Unity's: the host makes the frame's touches.
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			m_FingerId = fingerId; m_Position = position; m_Delta = deltaPosition; m_Phase = phase;
		}
		public int fingerId { get { return m_FingerId; } }
		public Vector2 position { get { return m_Position; } }
		public Vector2 deltaPosition { get { return m_Delta; } }
		public float deltaTime { get { return Time.deltaTime; } }
		public int tapCount { get { return 1; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

	public struct LocationInfo
	{
		internal float lat, lon;
		public float latitude { get { return lat; } }
		public float longitude { get { return lon; } }
		public float altitude { get { return 0f; } }
		public float horizontalAccuracy { get { return 10f; } }
		public float verticalAccuracy { get { return 10f; } }
		public double timestamp { get { return 0.0; } }
	}

	public class LocationService
	{
		internal LocationInfo data;
		LocationServiceStatus state = LocationServiceStatus.Stopped;
		public bool isEnabledByUser { get { return true; } }
		public LocationServiceStatus status { get { return state; } }
		public LocationInfo lastData { get { return data; } }
		public void Start() { state = LocationServiceStatus.Running; }
		public void Start(float desiredAccuracyInMeters) { Start(); }
		public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }
		public void Stop() { state = LocationServiceStatus.Stopped; }
	}

	public static class Input
	{
		internal static Touch[] frameTouches = new Touch[0];
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();
		internal static readonly List<KeyCode> queuedUp = new List<KeyCode>(), queuedDown = new List<KeyCode>();
		static Vector3 mouse;
		static bool mouseHeld, mouseDown, mouseUp;
		internal static LocationService locationService = new LocationService();

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		public static bool multiTouchEnabled { get; set; } = true;

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static bool anyKey { get { return keysHeld.Count > 0 || mouseHeld; } }
		public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown; } }

		public static LocationService location { get { return locationService; } }

		// The host's frame input: touches, the mouse simulated from the first touch, queued keys.
		internal static void BeginFrame(Touch[] touches)
		{
			frameTouches = touches ?? new Touch[0];
			mouseDown = mouseUp = false;
			if (frameTouches.Length > 0)
			{
				Touch t = frameTouches[0];
				mouse = new Vector3(t.position.x, t.position.y, 0f);
				bool ending = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
				mouseDown = t.phase == TouchPhase.Began;
				mouseUp = ending;
				mouseHeld = !ending;
			}
			else if (mouseHeld)
			{
				mouseHeld = false;
				mouseUp = true;
			}
			keysDown.Clear();
			keysUp.Clear();
			foreach (KeyCode k in queuedDown) { keysDown.Add(k); keysHeld.Add(k); }
			foreach (KeyCode k in queuedUp) { keysUp.Add(k); keysHeld.Remove(k); }
			queuedDown.Clear();
			queuedUp.Clear();
		}
		internal static void ResetState()
		{
			frameTouches = new Touch[0];
			keysUp.Clear(); keysDown.Clear(); keysHeld.Clear(); queuedUp.Clear(); queuedDown.Clear();
			mouse = Vector3.zero;
			mouseHeld = mouseDown = mouseUp = false;
			locationService = new LocationService();
		}
	}

	public static class Screen
	{
		internal static int w = 640, h = 1136;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static float dpi { get { return 326f; } }
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown, Hungarian = 18
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		internal static string dataFolder = ".";
		public static RuntimePlatform platform { get { return StandInHost.Platform; } }
		public static bool isEditor { get { return StandInHost.IsEditor; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static string persistentDataPath { get { return dataFolder; } }
		public static string temporaryCachePath { get { return dataFolder; } }
		public static string dataPath { get { return dataFolder; } }
		public static string streamingAssetsPath { get { return dataFolder; } }
		public static SystemLanguage systemLanguage { get { return StandInHost.Language; } }
		public static string unityVersion { get { return "4.6.0f3"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string loadedLevelName { get { return ""; } }
		public static int loadedLevel { get { return 0; } }

		// Quit does not end the process here: the host reads StandInHost.QuitRequested.
		public static void Quit() { StandInHost.QuitRequested = true; }
		public static void OpenURL(string url) { StandInHost.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static event LogCallback logMessageReceived;
		internal static void Report(string message, string stackTrace, LogType type)
		{
			LogCallback c = logCallback;
			if (c != null) c(message, stackTrace, type);
			LogCallback e = logMessageReceived;
			if (e != null) e(message, stackTrace, type);
		}
	}
}
