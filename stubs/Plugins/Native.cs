// Stand-in for the native (OS-side) plug-in bridge: each call is recorded in Calls and printed to
// the console, e.g. "[Native] TrackPageView /launchCount/1".
using System;
using System.Collections.Generic;

public static class Native
{
	private static readonly List<string> calls = new List<string>();

	/// <summary>The calls so far, oldest first: "TrackPageView /path", "goReview", "ProcessKillCommit".</summary>
	public static string[] Calls
	{
		get { lock (calls) { return calls.ToArray(); } }
	}

	public static void ClearCalls()
	{
		lock (calls) {
			calls.Clear();
		}
	}

	// Page-view tracking for analytics.
	public static void TrackPageView(string page)
	{
		Record("TrackPageView " + page);
	}

	// Opens the store's review page.
	public static void goReview()
	{
		Record("goReview");
	}

	// Commits what must survive the process being killed.
	public static void ProcessKillCommit()
	{
		Record("ProcessKillCommit");
	}

	private static void Record(string call)
	{
		lock (calls) {
			calls.Add(call);
		}
		Console.WriteLine("[Native] " + call);
	}
}
