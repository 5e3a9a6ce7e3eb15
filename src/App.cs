/*
 * Static access point to the ApplicationManager singleton, exposing its state machine, UI, game
 * controller, sound manager and ranking controller. Each getter returns null when no singleton
 * instance exists, so callers must handle null. The class also builds web views that carry a small
 * JavaScript bridge back to Unity. It derives a rate from the saved win and loss counts and
 * formats that rate with one decimal digit. It also marks a review request in save data so that
 * the request happens only once.
 */
using UnityEngine;
using System;

public static class App
{
    /// <summary>
    /// レート計算比率かける数
    /// </summary>
    public const int UNIT_RATE = 3;

    public static StateManager<ApplicationManager.STATE, ApplicationManager> State
    {
        get
        {
            // Each accessor checks the singleton first and returns null instead of dereferencing a
            // missing instance.
            ApplicationManager instance = Singleton<ApplicationManager>.GetInstance();
            if (instance == null)
            {
                return null;
            }
            return instance.State;
        }
    }

    public static UIManager UI
    {
        get
        {
            ApplicationManager instance = Singleton<ApplicationManager>.GetInstance();
            if (instance == null)
            {
                return null;
            }
            return instance.UI;
        }
    }

    public static GameController GameControl
    {
        get
        {
            ApplicationManager instance = Singleton<ApplicationManager>.GetInstance();
            if (instance == null)
            {
                return null;
            }
            return instance.GameControl;
        }
    }

    public static LightSoundManager Sound
    {
        get
        {
            ApplicationManager instance = Singleton<ApplicationManager>.GetInstance();
            if (instance == null)
            {
                return null;
            }
            return instance.Sound;
        }
    }

	public static RankingController Ranking
	{
		get
		{
            ApplicationManager instance = Singleton<ApplicationManager>.GetInstance();
			if (instance == null)
			{
			    return null;
			}
		    return instance.Ranking;
		}
	}

    //webviewの生成と開放
    public static WebViewObject CreateWebView(string url, Action<string> callback, bool visible = false)
	{
		
		WebViewObject webview = new GameObject ("WebView").AddComponent<WebViewObject> ();
		if (webview == null) {
			return null;
		}

		// Init, LoadURL and SetVisibility run in that order on the new WebView GameObject, and the
		// view is hidden unless visible is true.
		webview.Init (callback);
		webview.LoadURL(url);
		webview.SetVisibility (visible);

		// On the macOS editor and player and on iPhone, this defines window.Unity.call, which
		// passes a message by briefly adding an iframe whose src uses the unity: scheme and then
		// removing it.
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			webview.EvaluateJS ("window.addEventListener('load', function() {" +
	"\twindow.Unity = {" +
		"\t\tcall:function(msg) {" +
			"\t\t\tvar iframe = document.createElement('IFRAME');" +
			"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
			"\t\t\tdocument.documentElement.appendChild(iframe);" +
			"\t\t\tiframe.parentNode.removeChild(iframe);" +
			"\t\t\tiframe = null;" +
		"\t\t}" +
	"\t}}, false);");
			break;
		}

		// Once the page has loaded, every click on the page sends 'clicked' through Unity.call,
		// and that message reaches the callback given to Init.
		webview.EvaluateJS ("window.addEventListener('load', function() {" +
	"\twindow.addEventListener('click', function() {" +
		"\t\tUnity.call('clicked');" +
	"\t}, false);}, false);");
        return webview;
    }

    /// <summary>
    /// 現在の段位(レート値)を計算
    /// </summary>
    /// <returns>レート</returns>
    public static int GetRate()
    {
        // The rate starts at 15000 and moves by UNIT_RATE (3) per net win. For example, 12 wins
        // and 4 losses give 15000 + 8*3 = 15024. The result is clamped to 0..50000, so 5000 net
        // losses reach 0 and 11667 net wins give 50001, which is capped to 50000.
        int netWins = CustomSaveData.save_field.totalWinCount - CustomSaveData.save_field.totalLoseCount;
        int resultRate = 15000 + (netWins * UNIT_RATE);

        if (resultRate > 50000)
        {
            resultRate = 50000;
        }
        if (resultRate < 0)
        {
            resultRate = 0;
        }
        return resultRate;
    }

    public static string GetRateString()
    {
        int rate = GetRate();
        return GetRateString(rate);
    }

    public static string GetRateString(int score)
    {
        // A decimal point goes before the last digit, so the integer reads as tenths: 15024
        // becomes "1502.4" and a single digit such as 7 becomes "0.7".
        string rateScore = score.ToString();
        int len = rateScore.Length;

        if (len > 1)
        {
            rateScore = rateScore.Insert(len - 1, ".");
        }
        else
        {
            rateScore = "0." + rateScore;
        }

        return rateScore;
    }

    public static int GetScore()
    {
        // Returns the current battle's player score, or 0 when no BattleManager instance exists.
        if (BattleManager.GetInstance() != null)
        {
            return BattleManager.GetInstance().playerScore;
        }
        return 0;
    }

    public static int GetConsecutiveCount()
    {
        return CustomSaveData.save_field.nowConsecutiveCount;
    }

    public static void GoReview()
    {
        // reviewFlag makes this a one-shot action: after the first request the flag is saved, and
        // every later call does nothing.
        if(!CustomSaveData.save_field.reviewFlag)
        {
            Native.goReview();
            CustomSaveData.save_field.reviewFlag = true;
            CustomSaveData.Save();
        }
    }


}
