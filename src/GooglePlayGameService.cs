/*
 * Singleton wrapper around an Android Java class for sign-in and achievements. Init creates the
 * Java bridge only when Property.release is true. Otherwise native stays null, every call returns
 * early and IsSignedIn reports false. The sign-in callbacks store the logged-in state in
 * PlayerPrefs under a key prefixed with the save version, so a later Init logs in automatically.
 * ShowAchievements defers itself through delegateSignInSucceeded while signed out.
 */
using UnityEngine;

public class GooglePlayGameService : Singleton<GooglePlayGameService>
{
    private static AndroidJavaClass native;

    private static bool connected;


    public System.Action delegateSignInSucceeded;

	protected override void Init()
	{
        native = null;
        if (Property.release == false)
        {
            return;
        }

        native = new AndroidJavaClass("jp.brarovik.services.social.GooglePlusNative");


        if (PlayerPrefs.GetInt(Property.SaveVersion() + "GP_LOGINED", 0) == 1)
        {
            Login();
        }
        delegateSignInSucceeded = null;
    }



    //--------------------------------------------------


    public void ShowAchievements()
    {
        if (null == native)
        {
            return;
        }

        if (!IsSignedIn())
        {
            Login();
            // The retry is stored after Login is called, and OnSignInSucceeded runs it once and
            // then clears it. Only one deferred action is held, so a later assignment replaces
            // this one.
            delegateSignInSucceeded = ShowAchievements;
            return;
        }

        native.CallStatic(
            "showAchievements");
    }

    public void UnlockAchievement(string achieve_id, float percentage = 100f)
    {
        if (!IsSignedIn()) return;

        if (null == native)
        {
            return;
        }

        native.CallStatic("unlockAchievement", achieve_id);

        // A page view is sent only for the first unlock of each achievement id under the current
        // save version. The flag is set again on every call.
        if (PlayerPrefs.GetInt(Property.SaveVersion() + "GP_UNLOCKED_" + achieve_id, 0) == 0)
        {
            Native.TrackPageView("/Achieve/" + achieve_id);
        }
        PlayerPrefs.SetInt(Property.SaveVersion() + "GP_UNLOCKED_" + achieve_id, 1);
    }

    public void Login()
    {
        if (null == native)
        {
            return;
        }

        native.CallStatic(
            "login");
    }

    public bool IsSignedIn()
    {
        if (null == native)
        {
            return false;
        }

        return native.CallStatic<bool>("isSignedIn");
    }

    // IN
    public void OnSignInSucceeded()
    {
        if (delegateSignInSucceeded != null)
        {
            delegateSignInSucceeded();
            delegateSignInSucceeded = null;

        }
        connected = true;
        PlayerPrefs.SetInt(Property.SaveVersion() + "GP_LOGINED", 1);
        Native.TrackPageView("/GP IN");
    }

    public void OnSignInFailed()
    {
        connected = false;
        PlayerPrefs.SetInt(Property.SaveVersion() + "GP_LOGINED", 0);
    }

    // Out
    public void OnSignOut()
    {
    }
}
