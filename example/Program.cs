// The host example: loads the scene, starts the mode as the mode-select buttons would, runs
// frames at 60 a second with touches read from standard input, and prints what comes back.
//   dotnet run --project example -- single|multi|nearby < input.txt
// Input lines: "down X Y", "move X Y", "up X Y" (one frame each, screen pixels, finger 0),
// "wait N" (N frames), "escape" (the Android back key), "resume" and "retry" (the pause menu's
// buttons), "# comment".
// Settings (environment): GAME_DATA_DIR (save data and PlayerPrefs, default ./savedata),
// MATCHING_URL (default ws://127.0.0.1:5080/ws), GAME_LOCATION ("latitude,longitude").
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string mode = args.Length > 0 ? args[0] : "single";
		Property.MatchingUrl = Environment.GetEnvironmentVariable("MATCHING_URL") ?? "ws://127.0.0.1:5080/ws";
		Scene.Load(Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "savedata"));
		string location = Environment.GetEnvironmentVariable("GAME_LOCATION");
		if (location != null)
		{
			string[] parts = location.Split(',');
			StandInHost.SetLocation(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
		}

		Queue<string> input = new Queue<string>(Console.IsInputRedirected ? Console.In.ReadToEnd().Split('\n') : new string[0]);
		Stopwatch clock = Stopwatch.StartNew();
		long frames = 0;
		ApplicationManager.STATE? shown = null;
		Action frame = () => {
			Thread.Sleep(Math.Max(0, (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds)));
			frames++;
			if (App.State != null && App.State.CurrentState != null && shown != App.State.CurrentStateNo)
			{
				shown = App.State.CurrentStateNo;
				Console.WriteLine("state " + shown);
			}
		};

		Scene.Frame();
		frame();
		ApplicationManager app = Singleton<ApplicationManager>.GetInstance();
		if (mode == "multi")
		{
			app.StartMultiPlay();
		}
		else if (mode == "nearby")
		{
			app.StartMultiPlayNearBy();
		}
		else
		{
			app.StartSinglePlay();
		}

		Vector2 finger = Vector2.zero;
		bool held = false;
		while (input.Count > 0)
		{
			string[] words = input.Dequeue().Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				continue;
			}
			if (words[0] == "wait")
			{
				for (int i = int.Parse(words[1]); i > 0; i--)
				{
					if (held)
					{
						Scene.Frame(new Touch(0, finger, Vector2.zero, TouchPhase.Stationary));
					}
					else
					{
						Scene.Frame();
					}
					frame();
				}
				continue;
			}
			if (words[0] == "escape" || words[0] == "resume" || words[0] == "retry")
			{
				if (words[0] == "escape")
				{
					StandInHost.KeyUp(KeyCode.Escape);
				}
				else if (words[0] == "resume")
				{
					Scene.Resume();
				}
				else
				{
					Scene.Retry();
				}
				Scene.Frame();
				frame();
				continue;
			}
			Vector2 position = new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
			TouchPhase phase = words[0] == "down" ? TouchPhase.Began : words[0] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
			Scene.Frame(new Touch(0, position, held ? position - finger : Vector2.zero, phase));
			frame();
			finger = position;
			held = phase != TouchPhase.Ended;
		}

		// The input is spent: the game runs on until its result (or an error ends the match).
		for (int i = 0; i < 60 * 180 && !(App.State.CurrentStateNo == ApplicationManager.STATE.RESULT
			|| App.State.CurrentStateNo == ApplicationManager.STATE.MODESELECT); i++)
		{
			Scene.Frame();
			frame();
		}
		// A few seconds more, as the app stays open on its result: the rival's result sync may
		// still ask this side.
		for (int i = 0; i < 180; i++)
		{
			Scene.Frame();
			frame();
		}

		CustomSaveData.SaveField save = CustomSaveData.save_field;
		Console.WriteLine("final state " + App.State.CurrentStateNo);
		if (App.UI.ResultClear.IsOpen)
		{
			Console.WriteLine("score " + ((UIResult)App.UI.ResultClear).Score);
		}
		if (App.UI.Dialog.IsOpen)
		{
			Console.WriteLine("dialog " + App.UI.Dialog.Text);
		}
		if (mode != "single")
		{
			Console.WriteLine("result " + BattleManager.LastResult);
		}
		Console.WriteLine("recorded battles " + save.totalBattleCount + ", wins " + save.totalWinCount + ", losses " + save.totalLoseCount
			+ ", streak " + save.nowConsecutiveCount + " (best " + save.maxConsecutiveCount + "), bursts " + save.totalBurstCount
			+ ", rate " + App.GetRateString());
		StandInHost.SendApplicationQuit();
		return 0;
	}
}
