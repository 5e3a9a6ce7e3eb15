/*
 * Ranking state: on entry it opens the ranking UI and asks the game controller to build the
 * player's high-score entry. On exit it closes the UI, with no null checks.
 */
using UnityEngine;


public class AppStateRanking : State<ApplicationManager>
{
	public enum KIND
	{
		WIN,
        SCORE,
        CONSECUTIVE,

		NUM,
	}

    public override void OnEnter()
    {
        App.UI.Ranking.Open();
        App.GameControl.SendMessage("OnRequestCreateMyHighScore");
    }

    public override void OnExit()
    {
        App.UI.Ranking.Close();
    }
}
