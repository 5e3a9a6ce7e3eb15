/*
 * Base class for game flow control. It holds inspector settings (landscape mode and the menu BGM
 * key) and three SNS message strings, each exposed through a read-only getter. Its virtual hooks
 * are empty by default, except ranking decoding, which returns the number as plain text.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ゲーム進行管理の基底
/// The hooks are reached by SendMessage on the GameController object; the subclass fills them.
/// </summary>
public class GameControllerBase : MonoBehaviour
{
    public static GameControllerBase BaseInstance = null;

    // ------------------------------------------------------------------------

    [SerializeField]
    private bool m_LandscapeMode = false;

    // メニューBGMのキー (LightSoundManager のクリップ名)
    [SerializeField]
    private string m_MenuBGM_Key = "MENU";

    // SNS向けのメッセージ
    protected string m_TwitterMessage = string.Empty;
    /// <summary>
    /// The SNS messages start empty, and the getters return them unchanged, so they stay empty
    /// until a subclass's create hooks fill them.
    /// </summary>
    protected string m_LineMessage = string.Empty;
    protected string m_GooglePlusMessage = string.Empty;

    // ------------------------------------------------------------------------

    public bool LandscapeMode
    {
        get { return this.m_LandscapeMode; }
    }

    public string MenuBGM_Key
    {
        get { return this.m_MenuBGM_Key; }
    }

    public string TwitterMessage
    {
        get { return this.m_TwitterMessage; }
    }

    public string LineMessage
    {
        get { return this.m_LineMessage; }
    }

    public string GooglePlusMessage
    {
        get { return this.m_GooglePlusMessage; }
    }

    /// <summary>
    /// ランキングの受信データを表示用の文字列にする
    /// </summary>
    public string DecodeRankingData( int data )
    {
        // Forwards to the virtual hook so a subclass can choose how ranking values are shown; with
        // no override, 1200 becomes "1200".
        return OnRequestDecodeRankingReceiveData( data );
    }

    // ------------------------------------------------------------------------

    protected virtual void OnRequestCreateMyHighScore()
    {}

    protected virtual string OnRequestDecodeRankingReceiveData( int data )
    {
        // Default: the integer as decimal text, with no scaling or formatting.
        return data.ToString();
    }

    protected virtual void OnRequestCreateTwitterMessage()
    {}

    /// <summary>
    /// Result hooks get a dictionary of result strings keyed by name; the base ignores it and
    /// builds no message.
    /// </summary>
    protected virtual void OnRequestCreateResultTwitterMessage( Dictionary< string, string> resultDictionary )
    {}

    protected virtual void OnRequestCreateLineMessage()
    {}

    protected virtual void OnRequestCreateResultLineMessage( Dictionary< string, string> resultDictionary )
    {}

    protected virtual void OnRequestCreateGooglePlusMessage()
    {}

    protected virtual void OnRequestCreateResultGooglePlusMessage( Dictionary< string, string> resultDictionary )
    {}

    protected virtual void OnRequestCreateFacebookInfo()
    {}

    protected virtual void OnRequestCreateResultFacebookInfo( Dictionary< string, string> resultDictionary )
    {}

    /// <summary>
    /// Pause and fade hooks are empty here, so nothing happens when they are reached without an
    /// override.
    /// </summary>
    protected virtual void OnRequestClosePauseMenu()
    {}

    protected virtual void OnCompleteRetryFadeOut()
    {}

    protected virtual void OnCompleteGameStartFadeOut()
    {}

    protected virtual void OnCompleteGameStartFadeIn()
    {}

    // タイトルへ戻るフェード (MatchingController のエラー時)
    protected virtual void OnRequestTitleFadeStart()
    {}

    protected virtual void OnCompleteTitleFadeOut()
    {}
}
