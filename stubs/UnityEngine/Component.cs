// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (messages and
// coroutines), ScriptableObject and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		// Lifecycle state kept by the engine.
		[NonSerialized] internal bool awoken, enabledState, started;

		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go != null) go.name = value; else base.name = value; } }

		internal virtual bool EnabledForEngine { get { return true; } }
		// Hooks for the stand-in's own components (audio, particles, animation).
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return go.renderer; } }
		public Animation animation { get { return go.animation; } }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.SyncComponent(this);
			}
		}
		internal void SetEnabledRaw(bool value) { m_Enabled = value; }
		internal override bool EnabledForEngine { get { return m_Enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal override void EngineAwake() { Messages.Call(this, "Awake"); }
		internal override void EngineEnable() { Messages.Call(this, "OnEnable"); }
		internal override void EngineDisable() { Messages.Call(this, "OnDisable"); }
		internal override void EngineDestroy() { Messages.Call(this, "OnDestroy"); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value, true);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object r = Messages.Invoke(this, m, value);
			IEnumerator e = r as IEnumerator;
			if (e == null) return null;
			return Coroutines.Start(this, e, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
		public void StopAllCoroutines() { Coroutines.StopAll(this); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = CreateRaw(type);
			SendCreated(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		internal static ScriptableObject CreateRaw(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}
		internal static void SendCreated(ScriptableObject so)
		{
			Messages.Call(so, "Awake");
			Messages.Call(so, "OnEnable");
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal Coroutines.Routine routine;
		internal Coroutine(Coroutines.Routine routine) { this.routine = routine; }
	}
}
