// Stand-in for the Unity engine (UnityEngine): the host API — the stand-in's own, not Unity's. It
// loads objects, runs frames and sends the application events.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class StandInHost
	{
		// Clears everything: all objects (scene and prefabs), pending destroys, coroutines, time,
		// input, registered resources, PlayerPrefs in memory, the Java call log, and the platform,
		// screen and location settings below (back to their defaults). PlayerPrefs are
		// then read from persistentDataPath/PlayerPrefs.json (if present).
		public static void Reset(string persistentDataPath, string resourcesFolder)
		{
			Engine.Clear();
			Time.ResetState();
			Input.ResetState();
			Random.ResetState();
			Resources.ResetState(resourcesFolder);
			AndroidJavaObject.ResetState();
			Application.dataFolder = persistentDataPath;
			Platform = RuntimePlatform.Android;
			IsEditor = false;
			Screen.w = 640; Screen.h = 1136;
			PlayerPrefs.Reload();
		}

		// Objects made between BeginLoad and EndLoad get Awake/OnEnable only at EndLoad (per
		// component, Awake then OnEnable, in creation order), as a loaded scene does.
		public static void BeginLoad() { Engine.loading = true; }
		public static void EndLoad() { Engine.EndLoad(); }

		// A template outside the scene: not updated, not found by Find*, no messages. Children
		// parented to it are part of it. Object.Instantiate(prefab) clones it into the scene.
		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }

		// Resources.Load(path[, type]) returns this asset first (a prefab GameObject also answers
		// a component type with its component).
		public static void RegisterResource(string path, Object asset) { Resources.Register(path, asset); }

		// One frame: Start, FixedUpdate steps, Update, coroutines, LateUpdate, end-of-frame
		// coroutines, pending destroys. The touches are this frame's Input.touches; the mouse
		// follows the first touch.
		public static void Step(float deltaTime, params Touch[] touches)
		{
			Input.BeginFrame(touches);
			Engine.Step(deltaTime);
		}

		// The key counts as released (Input.GetKeyUp) in the next Step only.
		public static void KeyUp(KeyCode key) { Input.queuedUp.Add(key); }

		public static void SendApplicationPause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }
		public static void SendApplicationQuit() { Engine.SendToAll("OnApplicationQuit", null); }

		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
		public static bool IsEditor { get; set; }
		public static void SetLocation(float latitude, float longitude)
		{
			Input.locationService.data.lat = latitude;
			Input.locationService.data.lon = longitude;
		}
	}
}
