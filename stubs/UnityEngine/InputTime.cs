// Stand-in for the Unity engine (UnityEngine): Time, Input (touches, mouse, keys, location),
// Screen, Application and their enums.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float scaledDelta;
		internal static bool inFixedStep;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		// Counts the host's frames (unscaled), so runs are repeatable.
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			scaledDelta = dt * timeScale;
			time += scaledDelta;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
		}
		internal static void ResetState()
		{
			scaledDelta = 0f;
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
		Vector2 m_Position; TouchPhase m_Phase;
		// Not Unity's: the host makes the frame's touches.
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, TouchPhase phase)
		{
			// fingerId and deltaPosition are ignored, so a touch here carries only its position
			// and phase, unlike Unity's Touch.
			m_Position = position; m_Phase = phase;
		}
		public Vector2 position { get { return m_Position; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public struct LocationInfo
	{
		internal float lat, lon;
		public float latitude { get { return lat; } }
		public float longitude { get { return lon; } }
	}

	public class LocationService
	{
		internal LocationInfo data;
		public LocationInfo lastData { get { return data; } }
		/// <summary>
		/// Start does nothing in this stub, unlike Unity, where it starts the location service;
		/// lastData holds only what the host writes into data.
		/// </summary>
		public void Start() { }
	}

	public static class Input
	{
		internal static Touch[] frameTouches = new Touch[0];
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		internal static readonly List<KeyCode> queuedUp = new List<KeyCode>();
		static Vector3 mouse;
		static bool mouseHeld, mouseDown, mouseUp;
		internal static LocationService locationService = new LocationService();

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }

		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// Only the left button (0) can read as pressed here, while Unity also reports buttons 1
		/// and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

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
			keysUp.Clear();
			foreach (KeyCode k in queuedUp) keysUp.Add(k);
			queuedUp.Clear();
		}
		internal static void ResetState()
		{
			frameTouches = new Touch[0];
			keysUp.Clear(); queuedUp.Clear();
			mouse = Vector3.zero;
			mouseHeld = mouseDown = mouseUp = false;
			locationService = new LocationService();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed in this stub, unlike Unity, which reports the real screen or window.
		/// </summary>
		internal static int w = 640, h = 1136;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11
	}

	public enum SystemLanguage { Japanese = 22 }

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		internal static string dataFolder = ".";
		public static RuntimePlatform platform { get { return StandInHost.Platform; } }
		public static bool isEditor { get { return StandInHost.IsEditor; } }
		/// <summary>
		/// This stub returns a fixed folder, "." unless the host changes dataFolder, while Unity
		/// gives a per-platform folder for the app.
		/// </summary>
		public static string persistentDataPath { get { return dataFolder; } }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		internal static void Report(string message, string stackTrace, LogType type)
		{
			LogCallback c = logCallback;
			if (c != null) c(message, stackTrace, type);
		}
	}
}
