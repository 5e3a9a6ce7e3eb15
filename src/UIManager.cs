/*
 * Keeps the serialized UI screens behind read-only properties, runs the fade curtains, switches
 * the ad banner and hands out message texts. Each fade is a coroutine on this object. A covering
 * fade shows its curtain at once, waits time seconds and then calls back. An uncovering fade waits
 * first and hides the curtain at the end. The choco curtain fades also drive the static
 * ChocoFadeInFlag, and the message data is loaded on the first message request and then reused.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// UI管理 (UI Root (2D) Portrait)
/// Holds the screens, the fade curtains, the ad banner and the message data.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// チョコのカーテンが下りている間 true
    /// </summary>
    public static bool ChocoFadeInFlag = false;

    // 画面
    [SerializeField]
    private UIScreen m_Menu;
    [SerializeField]
    private UIScreen m_ModeSelect;
    [SerializeField]
    private UIScreen m_Ranking;
    [SerializeField]
    private UIScreen m_ResultClear;
    [SerializeField]
    private UIScreen m_Matching;
    [SerializeField]
    private UIScreen m_PauseMenu;
    [SerializeField]
    private UIMultiStart m_MultiStart;
    [SerializeField]
    private UIDialog m_Dialog;

    // フェード用のカーテン (active while the screen is covered; may be null)
    [SerializeField]
    private GameObject m_FadeCurtain;
    [SerializeField]
    private GameObject m_ChocoCurtain;

    // 広告バナーの置き場
    [SerializeField]
    private GameObject m_AdBanner;

    // メッセージデータ (Resources)
    [SerializeField]
    private string m_MessagePath = "Message";

    private Message m_Message = null;

    // ------------------------------------------------------------------------

    public UIScreen Menu { get { return m_Menu; } }
    public UIScreen ModeSelect { get { return m_ModeSelect; } }
    public UIScreen Ranking { get { return m_Ranking; } }
    public UIScreen ResultClear { get { return m_ResultClear; } }
    public UIScreen Matching { get { return m_Matching; } }
    public UIScreen PauseMenu { get { return m_PauseMenu; } }
    public UIMultiStart MultiStart { get { return m_MultiStart; } }
    public UIDialog Dialog { get { return m_Dialog; } }

    // ------------------------------------------------------------------------

    /// <summary>
    /// 画面を出す (the curtain lifts over time, then onComplete)
    /// </summary>
    public void FadeIn(System.Action onComplete, float time)
    {
        StartCoroutine(Fade(m_FadeCurtain, false, onComplete, time));
    }

    /// <summary>
    /// 画面を隠す (the curtain is down from the start; onComplete after time)
    /// </summary>
    public void FadeOut(System.Action onComplete, float time)
    {
        StartCoroutine(Fade(m_FadeCurtain, true, onComplete, time));
    }

    public void FadeChocoIn(System.Action onComplete, float time)
    {
        // The flag is cleared when the lift starts, not when it ends, so it already reads false
        // while the choco curtain is still up during the wait.
        ChocoFadeInFlag = false;
        StartCoroutine(Fade(m_ChocoCurtain, false, onComplete, time));
    }

    public void FadeChocoOut(System.Action onComplete, float time)
    {
        // The flag is set inside this wrapper before onComplete runs, so the callback and
        // everything after it see the curtain as down.
        StartCoroutine(Fade(m_ChocoCurtain, true, () => {
            ChocoFadeInFlag = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }, time));
    }

    private IEnumerator Fade(GameObject curtain, bool cover, System.Action onComplete, float time)
    {
        if (cover && curtain != null)
        {
            curtain.SetActive(true);
        }

        float elapsed = 0;
        // Time is summed from frame deltas after each yield, so with time 0.5 at 60 frames per
        // second the loop ends after about 30 frames. With time 0 or less nothing is yielded, and
        // because StartCoroutine runs up to the first yield at once, the curtain change and
        // onComplete happen inside the Fade call itself.
        while (elapsed < time)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        if (!cover && curtain != null)
        {
            curtain.SetActive(false);
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// 広告の表示切り替え
    /// </summary>
    public void EnableAds(bool enable)
    {
        if (m_AdBanner != null)
        {
            m_AdBanner.SetActive(enable);
        }
    }

    // ------------------------------------------------------------------------

    public string GetGameMessage(Message.Game_msg msg)
    {
        return Messages.Get(msg);
    }

    public string GetCommonMessage(Message.Common_msg msg)
    {
        return Messages.Get(msg);
    }

    private Message Messages
    {
        get
        {
            // Data is loaded only on first use. If Load gives null, the next request tries again.
            if (m_Message == null)
            {
                m_Message = Message.Load(m_MessagePath);
            }
            return m_Message;
        }
    }
}
