/*
 * Drives a character's bone animation and costume. PlayAnim switches among four actions by clip
 * name. It cross-fades to a new action, or restarts the same one when forced. Any action other
 * than WAIT sets a flag that Update watches: when the clip ends, Update replays it while repeats
 * remain, then falls back to CRY if impatience is set, or to WAIT otherwise. SetCostume swaps
 * OldMaterial for the chosen costume's material on the SmoothMoves BoneAnimation. Init, run from
 * Awake, caches the Animation and material and resets state through Clear.
 */
using UnityEngine;

public class MacaroonController : MonoBehaviour
{
    public enum ACTION
    {
        WAIT,		// 待機
        SMILE,		// 笑顔
        BAD,		// 落ち込み
        CRY,		// 泣く
        NUM,
    }

    /// <summary>
    /// NORMAL_00 to NORMAL_14 are 0 to 14 and index CostumeTexture directly; NUM is 15 and sizes
    /// that array; NONE is -1.
    /// </summary>
    public enum COSTUME
    {
		NONE = -1,
        NORMAL_00,
        NORMAL_01,
        NORMAL_02,
        NORMAL_03,
        NORMAL_04,
        NORMAL_05,
        NORMAL_06,
        NORMAL_07,
        NORMAL_08,
        NORMAL_09,
        NORMAL_10,
        NORMAL_11,
        NORMAL_12,
        NORMAL_13,
        NORMAL_14,
		NUM,
    }

	private Animation m_Animation;

    private Material m_Material;

    private ACTION m_NowAction;

    private string m_NowAnimationName = string.Empty;

    /// <summary>
    /// True exactly while the current action is not WAIT; Update uses it to wait for a clip to end
    /// before choosing the next action.
    /// </summary>
    private bool m_WaitBack;

    private COSTUME m_Costume;

	// 催促フラグ
	private bool m_ImpatienceFlag;

	/// <summary>
	/// Extra plays left for the current action; 0 means the clip plays once.
	/// </summary>
	private int m_RepeatCount;

    //------------------------------------------------

    // テクスチャ
    public Material[] CostumeTexture = new Material[(int)COSTUME.NUM];

    // ------------------------------------------------------------------------

    // 衣装一覧
    public UnlockList UnlockListData;

	public Material OldMaterial;

    // ------------------------------------------------------------------------

	// 初期化
	void Awake()
	{
		Init();
	}

	//初期化
	public void Init()
	{
		this.m_Animation = this.animation;

		this.m_Material = this.renderer.material;

		// With false the material is kept, and only the recorded costume and the action state are
		// reset.
		Clear(false);
	}

	// ゲーム用初期化
	public void InitGameUI( COSTUME kind )
	{
		transform.localPosition = new Vector3( 0, -57.52f, 0 );
		transform.localScale = new Vector3( 0.6f, 0.6f, 1 );	
		this.SetCostume( kind );
	}

	public void InitGameUI2( COSTUME kind )
	{
		transform.localPosition = new Vector3( 0, -57.52f, 0 );
		transform.localScale = new Vector3( 0.6f, 0.6f, 1 );	
		this.SetCostume( kind );
	}

    /// <summary>
    /// クリア
    /// </summary>
    /// <param name="resetCostume"></param>
    public void Clear( bool resetCostume = true )
    {
        m_Costume = COSTUME.NORMAL_00;
		
		m_NowAction = ACTION.WAIT;

        m_WaitBack = false;

		m_ImpatienceFlag = false;

        m_NowAnimationName = GetActionName( m_NowAction );

        if ( resetCostume )
            this.SetCostume( COSTUME.NORMAL_00 );

        PlayAnim( m_NowAction );
    }

	// アニメーション名を取得
	string GetActionName( ACTION kind )
	{
		switch ( kind )
		{
		case ACTION.WAIT:	return "normal";
		case ACTION.SMILE:	return "smile";
		case ACTION.BAD:	return "bad";
		case ACTION.CRY:	return "cry";
		}
		return "normal";
	}

    /// <summary>
    /// アニメーション
    /// </summary>
    /// <param name="kind"></param>
    public void PlayAnim( ACTION kind, int repeatCount = 0, bool ignoreFlag = false )
    {
        // 違うアニメーションが指定されたら
        if ( m_NowAction != kind || ignoreFlag )
        {
            ACTION prevAction = m_NowAction;
            m_NowAction = kind;

            m_WaitBack = false;

			m_RepeatCount = repeatCount;

            m_NowAnimationName = GetActionName( m_NowAction );

            // Stop followed by Play restarts the same clip from its beginning; a different action
            // is blended in with CrossFade instead.
            if ( prevAction != kind )
            {
                m_Animation.CrossFade( m_NowAnimationName );
            }
            else
            {
                m_Animation.Stop();
                m_Animation.Play( m_NowAnimationName );
            }

            if ( m_NowAction != ACTION.WAIT )
                m_WaitBack = true;
        }
    }

    /// <summary>
    /// 服装の変更
    /// </summary>
    /// <param name="kind"></param>
    public void SetCostume( COSTUME kind )
    {
        // テクスチャが存在したら
        if ( m_Material != null )
        {
            m_Costume = kind;

            // kind must be NORMAL_00 to NORMAL_14, which lie inside CostumeTexture; m_Material
            // serves only as the guard above.
            GetComponent<SmoothMoves.BoneAnimation>().SwapMaterial( OldMaterial, CostumeTexture[(int)kind] );
        }
    }

	// 催促
	public void SetImpatience( bool impatient )
	{
		m_ImpatienceFlag = impatient;
	}

    // ------------------------------------------------------------------------

    /// <summary>
    /// アップデート
    /// </summary>
    void Update()
    {
        if ( m_WaitBack  )
        {
            if ( !m_Animation.isPlaying ||
                 !m_Animation.IsPlaying( m_NowAnimationName ) )
            {
				// With PlayAnim(SMILE, 2), the clip plays, then replays with 1 left, then with 0
				// left, and then goes to CRY or WAIT, so it plays three times in all.
				if ( m_RepeatCount > 0 )
				{
					PlayAnim( m_NowAction, m_RepeatCount - 1, true );
				}
				else if ( m_ImpatienceFlag )
				{
					PlayAnim( ACTION.CRY );
				}
				else 
				{
	                PlayAnim( ACTION.WAIT );
				}
            }
        }
		else
		{
			// m_WaitBack is false only while the action is WAIT, so PlayAnim(WAIT) here does
			// nothing, and SetImpatience(true) switches to CRY on the next frame.
			if ( m_ImpatienceFlag )
			{
				PlayAnim( ACTION.CRY );
			}
			else 
			{
				PlayAnim( ACTION.WAIT );
			}
		}
    }

    // ------------------------------------------------------------------------
}
