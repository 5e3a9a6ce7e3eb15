// Stand-in for the web-view plug-in's component (WebViewObject): no page is shown; it records what
// it was asked to do, and SendFromPage lets a host or test play the page sending a message.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	private readonly List<string> loadedUrls = new List<string>();
	private readonly List<string> evaluatedScripts = new List<string>();
	private Action<string> callback;

	public bool IsInitialized { get; private set; }
	// Every URL given to LoadURL, in order; Url is the last one (null before any).
	public IReadOnlyList<string> LoadedUrls { get { return loadedUrls; } }
	public string Url { get { return loadedUrls.Count > 0 ? loadedUrls[loadedUrls.Count - 1] : null; } }
	public bool IsVisible { get; private set; }
	// Every script given to EvaluateJS, in order.
	public IReadOnlyList<string> EvaluatedScripts { get { return evaluatedScripts; } }

	public void Init(Action<string> callback)
	{
		this.callback = callback;
		IsInitialized = true;
	}

	public void LoadURL(string url)
	{
		loadedUrls.Add(url);
	}

	public void SetVisibility(bool visible)
	{
		IsVisible = visible;
	}

	public void EvaluateJS(string js)
	{
		evaluatedScripts.Add(js);
	}

	/// <summary>The page sends a message: the callback given to Init gets it.</summary>
	public void SendFromPage(string message)
	{
		if (callback != null) {
			callback(message);
		}
	}
}
