// Stand-in for the Unity engine (UnityEngine): the engine's inner bookkeeping (object registry,
// Awake/OnEnable/OnDisable as objects and behaviours change state, destroys, the frame loop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> pending = new List<KeyValuePair<Object, float>>();
		internal static bool loading;
		internal static int suppress;
		static float fixedAccumulator;

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && !go.IsPrefab) yield return go;
		}

		internal static void Clear()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			pending.Clear();
			loading = false;
			suppress = 0;
			fixedAccumulator = 0f;
			Coroutines.Clear();
		}

		// Brings one component's messages in line with its object's state.
		internal static void SyncComponent(Component c)
		{
			if (loading || suppress > 0 || c.destroyed || c.go == null) return;
			bool live = c.go.activeInHierarchy;
			if (live && !c.awoken)
			{
				c.awoken = true;
				c.EngineAwake();
				if (c.destroyed || !c.go.activeInHierarchy) return;
			}
			bool on = live && c.EnabledForEngine;
			if (on && !c.enabledState)
			{
				c.enabledState = true;
				c.EngineEnable();
			}
			else if (!on && c.enabledState)
			{
				c.enabledState = false;
				c.EngineDisable();
			}
			if (!live && c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
		}

		internal static void Sync(GameObject go, bool recursive)
		{
			if (loading || suppress > 0 || go == null) return;
			foreach (Component c in go.components.ToArray()) SyncComponent(c);
			if (!recursive) return;
			foreach (Transform child in go.transform.children.ToArray()) Sync(child.gameObject, true);
		}

		internal static void EndLoad()
		{
			loading = false;
			foreach (GameObject go in SceneObjects()) Sync(go, false);
		}

		// Destroy
		internal static void QueueDestroy(Object obj, float t)
		{
			foreach (KeyValuePair<Object, float> p in pending) if (ReferenceEquals(p.Key, obj)) return;
			pending.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void ProcessPending()
		{
			foreach (KeyValuePair<Object, float> p in pending.ToArray())
			{
				if (p.Value > Time.time + 0.00001f) continue;
				pending.Remove(p);
				if (!p.Key.destroyed) DestroyNow(p.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null) { DestroyTree(go); return; }
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { DestroyTree(c.gameObject); return; }
				if (c.enabledState) { c.enabledState = false; c.EngineDisable(); }
				if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
				if (c.destroying) return;
				c.destroying = true;
				if (c.awoken) c.EngineDestroy();
				c.destroyed = true;
				if (c.go != null) c.go.components.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyTree(GameObject root)
		{
			if (root.destroyed || root.destroying) return;
			root.destroying = true;
			List<GameObject> tree = new List<GameObject>();
			Gather(root, tree);
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
				{
					if (c.enabledState) { c.enabledState = false; c.EngineDisable(); }
					if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
				}
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
					if (c.awoken && !c.destroyed && !c.destroying) { c.destroying = true; c.EngineDestroy(); }
			root.transform.SetParentRaw(null);
			foreach (GameObject go in tree)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
				objects.Remove(go);
			}
		}

		static void Gather(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.transform.children.ToArray()) Gather(c.gameObject, list);
		}

		// The frame
		static List<MonoBehaviour> LiveBehaviours(bool disabledToo = false)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && (mb.enabled || disabledToo)) list.Add(mb);
				}
			}
			return list;
		}

		static bool StillLive(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.enabledState && mb.go.activeInHierarchy; }

		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started || !mb.awoken || !StillLive(mb)) continue;
				mb.started = true;
				object r = Messages.Call(mb, "Start");
				System.Collections.IEnumerator e = r as System.Collections.IEnumerator;
				if (e != null) Coroutines.Start(mb, e, "Start");
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && StillLive(mb)) Messages.Call(mb, message);
		}

		internal static void Step(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			// There is no cap on catch-up steps, so one long frame runs as many FixedUpdates as
			// fit. For example, a 0.1 delta at 0.02 runs five. Unity caps this through
			// Time.maximumDeltaTime.
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 0.00001f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try { CallAll("FixedUpdate"); }
				finally { Time.inFixedStep = false; }
			}
			CallAll("Update");
			Coroutines.RunFrame(false);
			CallAll("LateUpdate");
			Coroutines.RunFrame(true);
			ProcessPending();
		}

		// The application events reach disabled behaviours too, as Unity's do.
		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in LiveBehaviours(true))
				if (!mb.destroyed && mb.go.activeInHierarchy) Messages.Send(mb, message, arg);
		}
	}
}
