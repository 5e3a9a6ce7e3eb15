/*
 * Multi-start state that opens the multi-start UI on entry and closes it on exit, skipping either
 * call when that UI is null.
 */
using UnityEngine;

public class AppStateMultiStart : State<ApplicationManager>
{
    public override void OnEnter()
    {
        if (App.UI.MultiStart != null)
        {
            App.UI.MultiStart.Open();
        }
    }

    public override void OnExit()
    {
        if (App.UI.MultiStart != null)
        {
            App.UI.MultiStart.Close();
        }
    }
}
