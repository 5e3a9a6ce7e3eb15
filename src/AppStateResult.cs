/*
 * Result state that opens the result-clear UI on entry and closes it on exit when that UI exists.
 * KIND lists win, lose and draw, with NUM as their count.
 */
using UnityEngine;

public class AppStateResult : State<ApplicationManager>
{
    public enum KIND
    {
        WIN,
        LOSE,
        DRAW,

        NUM,
    }

	public override void OnEnter()
	{
		if (App.UI.ResultClear != null) {
            App.UI.ResultClear.Open();
		}
	}


	public override void OnExit()
	{
		if (App.UI.ResultClear != null) {
            App.UI.ResultClear.Close();
		}
	}
}
