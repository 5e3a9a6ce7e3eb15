/*
 * Mode-select state that opens the mode-select UI on entry and closes it on exit, skipping either
 * call when that UI is null.
 */
using UnityEngine;


public class AppStateModeSelect : State<ApplicationManager>
{

    public override void OnEnter()
    {
        if (App.UI.ModeSelect != null)
        {
            App.UI.ModeSelect.Open();
        }
    }

    public override void OnExit()
    {
        if (App.UI.ModeSelect != null)
        {
            App.UI.ModeSelect.Close();
        }
    }
}
