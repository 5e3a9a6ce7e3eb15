// Stand-in for the Unity engine (UnityEngine): AndroidJavaObject / AndroidJavaClass — the Java side
// is not there; each call is recorded and answered with the default of the asked type, or with an
// answer a test set. Nobody is signed in.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Not Unity's: one recorded call.
	public sealed class AndroidJavaCall
	{
		public string ClassName;
		public string Method;
		public object[] Args;
		public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Array.ConvertAll(Args, a => a == null ? "null" : a.ToString())) + ")"; }
	}

	public class AndroidJavaObject : IDisposable
	{
		// Not Unity's: every call made, in order, and the answers tests set.
		public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();
		static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

		protected readonly string className;
		protected AndroidJavaObject(string className, bool isClass) { this.className = className; }

		public static void SetAnswer(string className, string methodName, object value) { answers[className + "#" + methodName] = value; }
		internal static void ResetState() { Calls.Clear(); answers.Clear(); }

		protected T Answer<T>(string method)
		{
			object v;
			if (answers.TryGetValue(className + "#" + method, out v) && v is T) return (T)v;
			return default(T);
		}
		protected void Record(string method, object[] args)
		{
			Calls.Add(new AndroidJavaCall { ClassName = className, Method = method, Args = args ?? new object[0] });
		}
		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
