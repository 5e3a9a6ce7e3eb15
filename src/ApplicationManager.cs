/*
 * Singleton that owns the application state machine and the main subsystems. Init registers one
 * State class for each of the nine STATE values. Start finds the UI root for the current
 * orientation, loads save data, settles an interrupted versus match, counts the launch and enters
 * MENU. The game controller, sound manager and ranking controller are found by hierarchy path on
 * first access and cached. The start-play methods set the multiplayer and geohash flags before
 * switching state.
 */
using UnityEngine;



public class ApplicationManager : Singleton<ApplicationManager>
{
    //--------------------------------------------------
    //コード定義部
    //--------------------------------------------------

    /// <summary>
    /// ステート番号
    /// </summary>
    public enum STATE
    {
        FORTUNETELLING,
        MENU,
        RANKING,
        CHANGECOSTUME,
        GAME,
        RESULT,
        MODESELECT,
	MATCHING,
	MULTISTART
    }

    /// <summary>
    /// ステートマネージャー
    /// </summary>
    private StateManager<STATE, ApplicationManager> m_StateManager = new StateManager<STATE, ApplicationManager>();


    //--------------------------------------------------
    //実変数宣言部
    //--------------------------------------------------

    private UIManager m_UIManager;
    private GameController m_GameController;
    private LightSoundManager m_SoundManager;
	private RankingController m_RankingController = null;

    //--------------------------------------------------
    //メソッド定義部
    //--------------------------------------------------

    //Singletonで実装しているのでAwakeとStartの呼ばれるタイミングが違う為Initを作成
    protected override void Init()
    {
        //ステートの登録
        m_StateManager.AddState(STATE.FORTUNETELLING, typeof(AppStateFortuneTelling), this);
        m_StateManager.AddState(STATE.MENU, typeof(AppStateMenu), this);
        m_StateManager.AddState(STATE.GAME, typeof(AppStateGame), this);
        m_StateManager.AddState(STATE.RANKING, typeof(AppStateRanking), this);
        m_StateManager.AddState(STATE.CHANGECOSTUME, typeof(AppStateChangeCostume), this);
        m_StateManager.AddState(STATE.MODESELECT, typeof(AppStateModeSelect), this);
        m_StateManager.AddState(STATE.RESULT, typeof(AppStateResult), this);
	    m_StateManager.AddState(STATE.MATCHING, typeof(AppStateMatching), this);
	    m_StateManager.AddState(STATE.MULTISTART, typeof(AppStateMultiStart), this);
    }

    // Use this for initialization
    void Start()
    {
        // UI取得
        string orientation = " Portrait";

        // The orientation keeps its leading space. The root must be named exactly "UI Root (2D) Portrait"
        // or "UI Root (2D) Landscape", otherwise UI stays null and App.UI returns null.
        if (App.GameControl.LandscapeMode)
        {
            orientation = " Landscape";
        }

        GameObject rootObj = GameObject.Find("UI Root (2D)" + orientation);

        if (rootObj != null)
        {
            m_UIManager = rootObj.GetComponent<UIManager>();
        }


        App.GameControl.SetFaceBookData();

		// Both save stores are loaded here, before the recovery check reads nowVersusFlag and
		// before MENU is entered.
		SaveData.Load ();
		CustomSaveData.Load ();

        //切断等でおかしいままだった場合の措置
        if(CustomSaveData.save_field.nowVersusFlag)
        {
            // A versus flag still set at startup means a match never finished, so it is counted as
            // a loss. The streak resets, the loss and battle totals rise by one, and the data is
            // saved at once so the penalty applies only once. This lowers GetRate by UNIT_RATE.
            CustomSaveData.save_field.nowVersusFlag = false;
            CustomSaveData.save_field.nowConsecutiveCount = 0;
            CustomSaveData.save_field.totalLoseCount++;
            CustomSaveData.save_field.totalBattleCount++;
            CustomSaveData.Save();
        }


        SendLaunchCount();
        // MENU is entered last, so the menu's OnEnter runs with the UI found and the save data
        // loaded.
        State.Change(STATE.MENU);
    }


    void SendLaunchCount()
    {
        // The launch counter defaults to 1 and is sent before being incremented. For example, the
        // third launch sends "/launchCount/3" and stores 4.
        int count = PlayerPrefs.GetInt("LaunchCount", 1);
        Native.TrackPageView("/launchCount/" + count);
        PlayerPrefs.SetInt("LaunchCount", count + 1);
    }



    /// <summary>
    /// Raises the application quit event.
    /// </summary>
    void OnApplicationQuit()
    {
        // ネイティブ処理の終了処理を入れる
        Native.ProcessKillCommit();
    }

    //--------------------------------------------------
    //プロパティ実装部

    public StateManager<STATE, ApplicationManager> State
    {
        get { return m_StateManager; }
    }

    public UIManager UI
    {
        get { return m_UIManager; }
    }

    public GameController GameControl
    {
        get
        {
            if (m_GameController == null)
            {
                // The path lookup runs only while the cached field is null. A missing object is
                // therefore searched for again on every access, and a destroyed one compares equal
                // to null under Unity's rules and is looked up again.
                GameObject obj = GameObject.Find("Game/GameController");

                if (obj != null)
                {
                    m_GameController = obj.GetComponent<GameController>();
                }

            }
            return m_GameController;
        }
    }

    public LightSoundManager Sound
    {
        get
        {
            if (m_SoundManager == null)
            {
                GameObject obj = GameObject.Find("Common/LightSoundManager");

                if (obj != null)
                {
                    m_SoundManager = obj.GetComponent<LightSoundManager>();
                }
            }
            return m_SoundManager;
        }
    }

	public RankingController Ranking {
        get
        {
            if (m_RankingController == null)
            {
                GameObject obj = GameObject.Find("Common/RankingController");

                if (obj != null)
                {
                    m_RankingController = obj.GetComponent<RankingController>();
                }
            }
            return m_RankingController;
        }
    }


    public void StartSinglePlay()
    {
        // IsMultiPlaying is set before the state change so the entered state can read the mode.
        this.GameControl.IsMultiPlaying = false;
        State.Change(STATE.GAME);
    }


    public void StartMultiPlay()
    {
        // Regular matching turns geohash use off, while the nearby variant below turns it on. Both
        // then go through the same MATCHING state.
        WebSocketManager.I.UsingGeoHash = false;
        this.GameControl.IsMultiPlaying = true;
        State.Change(STATE.MATCHING);
    }

    public void StartMultiPlayNearBy()
    {
        Native.TrackPageView("/multi/nearby");
        WebSocketManager.I.UsingGeoHash = true;
        this.GameControl.IsMultiPlaying = true;
        State.Change(STATE.MATCHING);
    }
}
