// Stand-in for the Unity engine (UnityEngine): the coroutine scheduler behind StartCoroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Nested }

		internal sealed class Routine
		{
			internal MonoBehaviour owner;
			internal IEnumerator body;
			internal string methodName;
			internal bool done;
			internal Wait wait;
			internal int resumeFrame;
			internal float resumeTime;
			internal readonly List<Routine> waiters = new List<Routine>();
			internal Coroutine handle;
		}

		static readonly List<Routine> routines = new List<Routine>();

		internal static void Clear() { routines.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator body, string methodName)
		{
			if (body == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = owner, body = body, methodName = methodName };
			r.handle = new Coroutine(r);
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		static void Advance(Routine r)
		{
			if (r.done) return;
			bool more;
			try { more = r.body.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (r.done) return;
			if (!more) { Finish(r); return; }
			object y = r.body.Current;
			r.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds)
			{
				r.wait = Wait.Seconds;
				r.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				r.wait = Wait.EndOfFrame;
				r.resumeFrame = Time.frameCount;
			}
			else if (y is IEnumerator && !r.owner.destroyed && r.owner.gameObject.activeInHierarchy)
			{
				WaitOn(r, Start(r.owner, (IEnumerator)y, null));
			}
			else if (y is Coroutine)
			{
				WaitOn(r, (Coroutine)y);
			}
			else r.wait = Wait.Frame;
		}

		static void WaitOn(Routine r, Coroutine c)
		{
			if (c == null || c.routine.done) { r.wait = Wait.Frame; return; }
			r.wait = Wait.Nested;
			c.routine.waiters.Add(r);
		}

		static void Finish(Routine r)
		{
			r.done = true;
			routines.Remove(r);
			foreach (Routine w in r.waiters.ToArray())
				if (!w.done && w.wait == Wait.Nested) Advance(w);
		}

		// Resumes the routines whose wait is over: the ordinary ones after Update, the
		// end-of-frame ones after LateUpdate.
		internal static void RunFrame(bool endOfFrame)
		{
			foreach (Routine r in routines.ToArray())
			{
				if (r.done) continue;
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { Kill(r); continue; }
				bool ready;
				switch (r.wait)
				{
					case Wait.Frame: ready = !endOfFrame && Time.frameCount >= r.resumeFrame; break;
					case Wait.Seconds: ready = !endOfFrame && Time.frameCount >= r.resumeFrame && Time.time >= r.resumeTime - 0.00001f; break;
					case Wait.EndOfFrame: ready = endOfFrame && Time.frameCount >= r.resumeFrame; break;
					default: ready = false; break;
				}
				if (ready) Advance(r);
			}
		}

		static void Kill(Routine r)
		{
			r.done = true;
			routines.Remove(r);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Routine r in routines.ToArray())
				if (ReferenceEquals(r.owner, owner) && r.methodName == methodName) Kill(r);
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Routine r in routines.ToArray())
				if (ReferenceEquals(r.owner, owner)) Kill(r);
		}
	}
}
