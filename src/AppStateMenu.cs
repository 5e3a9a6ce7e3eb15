/*
 * Menu state: on entry it fades in the menu BGM on the BGM_00 channel when the game controller
 * names one, then opens the menu UI. On exit it closes that UI.
 */
using UnityEngine;

public class AppStateMenu : State<ApplicationManager>
{
    public override void OnEnter()
    {
        string bgmKey = App.GameControl.MenuBGM_Key;
        if (!string.IsNullOrEmpty(bgmKey))
        {
            App.Sound.FadeBGM(bgmKey, 0f, LightSoundManager.SOUND_KIND.BGM_00);
        }

        if (App.UI.Menu != null)
        {
            App.UI.Menu.Open();
        }
    }

    public override void OnExit()
    {
        if (App.UI.Menu != null)
        {
            App.UI.Menu.Close();
        }
    }
}
