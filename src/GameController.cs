/*
 * Adapts the shared controller base to this game. It keeps static match settings that other code
 * reads, and exposes inspector-assigned prefabs and the ClassList through read-only properties. It
 * also fills the base class's request hooks: these build SNS texts from game messages, choosing a
 * win or lose line from the saved streak, turn ranking data into display text, and route pause,
 * retry and fade events to the current AppStateGame and BallGenerator. Awake publishes the
 * instance through both GameControllerBase.BaseInstance and the static Instance. GetClassList maps
 * a win count to a class title through the ClassList entries.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ゲーム進行管理
/// </summary>
public class GameController : GameControllerBase
{
    // 入室方法
    public static AppStateRanking.KIND RankingKind;

    public static bool RivalDisconnect = false;

    public static bool PlayerBurstFlag;
    public static bool RivalBurstFlag;

    public static MacaroonController.COSTUME PlayerCostume = MacaroonController.COSTUME.NORMAL_00;
    public static MacaroonController.COSTUME RivalCostume = MacaroonController.COSTUME.NORMAL_00;

    // ------------------------------------------------------------------------

    [SerializeField]
    private ClassList m_ClassList;

    [SerializeField]
    private GameObject m_BattleManagerPrefab;

    [SerializeField]
    private GameObject m_BlockManagerPrefab;

    [SerializeField]
    private GameObject m_ComboCountSpawnerPrefab;

    [SerializeField]
    private GameObject m_GameSEPlayerPrefab;

    [SerializeField]
    private GameObject m_CirclePrefab;

    [SerializeField]
    private GameObject m_RivalCirclePrefab;

    [SerializeField]
    private GameObject m_ShooterPrefab;

    private List<Item.Type> bonusItems;

    private bool isMultiPlaying;

    // ------------------------------------------------------------------------

    public ClassList ClassList
    {
        get { return this.m_ClassList; }
    }

    public GameObject BattleManagerPrefab
    {
        get { return this.m_BattleManagerPrefab; }
    }

    public GameObject BlockManagerPrefab
    {
        get { return this.m_BlockManagerPrefab; }
    }

    public GameObject ComboCountSpawnerPrefab
    {
        get { return this.m_ComboCountSpawnerPrefab; }
    }

    public GameObject GameSEPlayerPrefab
    {
        get { return this.m_GameSEPlayerPrefab; }
    }

    public GameObject CirclePrefab
    {
        get { return this.m_CirclePrefab; }
    }

    public GameObject RivalCirclePrefab
    {
        get { return this.m_RivalCirclePrefab; }
    }

    public GameObject ShooterPrefab
    {
        get { return this.m_ShooterPrefab; }
    }

    /// <summary>
    /// Set only in Awake, so code running before this object's Awake sees null; if several
    /// instances exist, the last one awakened is kept.
    /// </summary>
    public static GameController Instance = null; 

    public List<Item.Type> BonusItems
    {
        get { return this.bonusItems; }

        set
        {
            // A null assignment is stored as an empty list, so after any set the getter never
            // returns null; before the first set the field is still null.
            this.bonusItems = value ?? new List<Item.Type>();
        }
    }

    public bool IsMultiPlaying
    {
        get { return this.isMultiPlaying; }
        set { this.isMultiPlaying = value; }
    }


    /// <summary>
    /// 初期化
    /// </summary>
    void Awake()
    {
        GameControllerBase.BaseInstance = this;
        Instance = this;

    }

    void Start()
    {

    }

    /// <summary>
    /// フェイスブックに書き込む
    /// </summary>
    public void SetFaceBookData()
    {
        // Sets the link name from the GAME_TITLE message and the link URL from the same
        // ANDROID_URL message that every SNS text in this class appends.
        Facebook.LinkName   = App.UI.GetGameMessage( Message.Game_msg.GAME_TITLE );
        Facebook.LinkURL    = App.UI.GetGameMessage( Message.Game_msg.ANDROID_URL );
    }

/* ----------- 実装 ---------- */
    // ------------------------------------------------------------------------

    protected override void OnRequestCreateMyHighScore()
    {}

    protected override string OnRequestDecodeRankingReceiveData( int data )
    {
        // For the win ranking the stored total win count is shown and data is ignored; an
        // unrecognised kind shows "0".
        if ( GameController.RankingKind == AppStateRanking.KIND.WIN )
        {
            return CustomSaveData.save_field.totalWinCount.ToString();
        }
        else if ( GameController.RankingKind == AppStateRanking.KIND.SCORE )
        {
            // Score and consecutive rankings show the received value as is, so 1200 becomes
            // "1200".
            return data.ToString();
        }
        else if ( GameController.RankingKind == AppStateRanking.KIND.CONSECUTIVE )
        {
            return data.ToString();
        }

        return "0";
    }

    protected override void OnRequestCreateTwitterMessage()
    {
        // The parts are joined in a fixed order: common text, URL, line feed, then hashtag; the
        // LINE and Google+ builders below append only the URL.
        m_TwitterMessage =  App.UI.GetGameMessage(Message.Game_msg.COMMON_SNS_MSG)
                          + App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL)
                          + App.UI.GetCommonMessage(Message.Common_msg.LINE_FEED)
                          + App.UI.GetGameMessage(Message.Game_msg.SNS_HASH_TAG);
    }

    protected override void OnRequestCreateResultTwitterMessage( Dictionary< string, string> resultDictionary )
    {
        string resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_LOSE_MSG);
        // The win text needs a streak of at least 2; a streak of 0 or 1 keeps the lose text. The
        // LINE, Google+ and Facebook builders repeat the same test.
        if ( CustomSaveData.save_field.nowConsecutiveCount > 1 )
        {
            resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_WIN_MSG);
        }

        m_TwitterMessage = resultText + App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL)
                           + App.UI.GetCommonMessage(Message.Common_msg.LINE_FEED)
                           + App.UI.GetGameMessage(Message.Game_msg.SNS_HASH_TAG);
    }

    /// <summary>
    /// Unlike the Twitter pair, here the plain builder uses the streak-based text, while the result
    /// builder below uses the common text.
    /// </summary>
    protected override void OnRequestCreateLineMessage()
    {
        string resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_LOSE_MSG);
        if ( CustomSaveData.save_field.nowConsecutiveCount > 1 )
        {
            resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_WIN_MSG);
        }

        m_LineMessage = resultText + App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL);
    }

    protected override void OnRequestCreateResultLineMessage( Dictionary< string, string> resultDictionary )
    {
        m_LineMessage =  App.UI.GetGameMessage(Message.Game_msg.COMMON_SNS_MSG)
                             + App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL);
    }

    protected override void OnRequestCreateGooglePlusMessage()
    {
        m_GooglePlusMessage =  App.UI.GetGameMessage(Message.Game_msg.COMMON_SNS_MSG)
                             + App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL);
    }

    protected override void OnRequestCreateResultGooglePlusMessage( Dictionary< string, string> resultDictionary )
    {
        string resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_LOSE_MSG);
        if ( CustomSaveData.save_field.nowConsecutiveCount > 1 )
        {
            resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_WIN_MSG);
        }

        m_GooglePlusMessage = resultText + App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL);
    }

    protected override void OnRequestCreateFacebookInfo()
    {
        Facebook.Description = App.UI.GetGameMessage(Message.Game_msg.COMMON_SNS_MSG);
    }

    protected override void OnRequestCreateResultFacebookInfo( Dictionary< string, string> resultDictionary )
    {
        string resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_LOSE_MSG);
        if ( CustomSaveData.save_field.nowConsecutiveCount > 1 )
        {
            resultText = App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_WIN_MSG);
        }

        // Only the description changes here; the link name and URL are set by SetFaceBookData.
        Facebook.Description = resultText;
    }

    protected override void OnRequestClosePauseMenu()
    {
        // The type check comes first, so closing the pause menu outside the game state does
        // nothing.
        if ( App.State.CurrentState as AppStateGame != null )
        {
            ( App.State.CurrentState as AppStateGame).OnResume();
        }
    }

    protected override void OnCompleteRetryFadeOut()
    {
        if ( App.State.CurrentState as AppStateGame != null )
        {
            // Outside AppStateGame, neither new circle data nor a retry is requested.
            BallGenerator.RequestNewCircleData( 0 );
            ( App.State.CurrentState as AppStateGame).OnRetry();
        }
    }

    protected override void OnCompleteGameStartFadeOut()
    {
        // Single play requests circle data when the start fade-out ends, and multiplayer when the
        // matching fade-out ends, so IsMultiPlaying must be set before either fade completes.
        if ( !this.isMultiPlaying )
        {
            BallGenerator.RequestNewCircleData( 0 );
        }
    }

    protected override void OnCompleteGameStartFadeIn()
    {
    }

    protected void OnCompleteMatchingFadeOut()
    {
        if ( this.isMultiPlaying )
        {
            BallGenerator.RequestNewCircleData( 0 );
        }
    }

    protected void OnCompleteMatchingFadeIn()
    {
    }

/* --------------------------- */
    // ------------------------------------------------------------------------

    /// <summary>
    /// 勝利数からランク内容を選ぶ
    /// </summary>
    /// <param name="win"></param>
    /// <returns></returns>
    public string GetClassList( int win )
    {
        // Takes the first entry, in array order, whose Score is at or below win, so Param must run
        // from the highest Score down. With Scores {100, 50, 0} and win 60, index 1 is chosen.
        for ( int i = 0; i < this.ClassList.Param.Length; i++ )
        {
            if ( this.ClassList.Param[ i ].Score <= win )
            {
                string classNum = this.ClassList.Param[ i ].ClassName.Replace( "CLASS_", string.Empty );

                // ClassName must be "CLASS_" followed by an integer, or int.Parse throws. That
                // number is added to CLASS_0, so "CLASS_3" gives CLASS_0 + 3, which requires the
                // class messages to be consecutive.
                return App.UI.GetGameMessage( Message.Game_msg.CLASS_0 + int.Parse( classNum ) );
            }
        }

        // Reached when no Score is at or below win, for example win 0 with every Score above 0;
        // with 5 entries this gives CLASS_0 + 4.
        return App.UI.GetGameMessage( Message.Game_msg.CLASS_0 + (this.ClassList.Param.Length - 1) );
    }
}
