/*
 * Game-screen controller that lays out the HUD for single or multiplayer and places the player and
 * rival macaroon characters. It shows and hides the aim arrow, the halo and a blinking overlay,
 * and spawns and destroys one-shot effects. It registers itself as the static instance in
 * Initialize, which runs from Awake, and hides immediately. Layout passes the mode to
 * BattleStatusUI, TimeClock, BottleUI and BackGroundUI, and Show then activates and parents the
 * characters. Each effect instance is kept in one field, which the matching Release method
 * destroys and clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲーム中のUI
/// </summary>
public class GameUI : EX2D_GUIController {
	//外部から参照するオブジェクト
	public KumaController 		KumaControl ;
	/// <summary>
	/// Show parents both characters under the battle status icon frames.
	/// </summary>
	public MacaroonController 	PlayerMacaroonControl ;
	public MacaroonController 	RivalMacaroonControl ;
	
	// Inspectorから登録するオブジェクトの定義
	[SerializeField]
	private GameObject 			backButton ;
	
	[SerializeField]
	private GameObject			playerCircleFrame ;
	[SerializeField]
	private GameObject			rivalCircleFrame ;
	/// <summary>
	/// Only its transform is read, as the shooting point for GetShooterBallScreenPosition.
	/// </summary>
	[SerializeField]
	private GameObject			ballPosition ;
	

	/// <summary>
	/// Only its position is read, by GetScoreLabelScreenPosition.
	/// </summary>
	[SerializeField]
	private GameObject			scoreLabel ;



	[SerializeField]
	private Arrow 				arrow ;

	[SerializeField]
	private Halo 				halo ;
	
	
	[SerializeField]
	private BattleStatusUI		battleStatus ;
	

	[SerializeField]
	private TimeGauge2 			timeGauge2 ;

	[SerializeField]
	private TimeClock 			timeClock ;

	[SerializeField]
	private exSpriteBorder 		overlaySprite ;
	[SerializeField]
	private Color 				overlayStartColor ;
	[SerializeField]
	private Color 				overlayEndColor ;
	


	// エフェクト用のPrefab
	[SerializeField]
	private GameObject 			burstEffectPrefab ;		// 爆発
	[SerializeField]
	private GameObject 			burstSmokeEffectPrefab ;		// 煙
	[SerializeField]
	private GameObject			timeUpEffectPrefab ;		// タイムアップ
	[SerializeField]
	private GameObject			clearBonusEffectPrefab ;		// 全消し
	[SerializeField]
	private GameObject			getScoreEffectPrefab ;		// スコア加算
	[SerializeField]
	private GameObject			victoryEffectPrefab ;		// 勝利
	

	// エフェクトの生成物
	private GameObject 			m_VictoryEffect = null ;
	private GameObject 			m_BurstEffect = null ;
	private GameObject 			m_BurstSmokeEffect = null ;
	private GameObject 			m_TimeUpEffect = null ;
	private GameObject 			m_ClearBonusEffect = null ;
	/// <summary>
	/// Typed as the label component, but ReleaseClearBonusEffect destroys its whole GameObject.
	/// </summary>
	private exSpriteFont 		m_GetScoreEffect = null ;
	

	/// <summary>
	/// Set in Initialize. GetInstance returns null until this object's Awake has run.
	/// </summary>
	private static GameUI		m_Instance;

	// そのほかの変数
	public List<exSpriteFont>	m_MessageLabels ;				// メッセージ

	public WarningFrameColor	WarningFrameUp ;				// 画面上部に点滅させる警告バーのカラーチェンジャー
	public WarningFrameColor	WarningFrameDown ;				// 画面下部に点滅させる警告バーのカラーチェンジャー
	public WarningFrameColor	WarningFrameLeft ;				// 画面左部に点滅させる警告バーのカラーチェンジャー
	public WarningFrameColor	WarningFrameRight ;				// 画面右部に点滅させる警告バーのカラーチェンジャー


	public static GameUI GetInstance()
	{
		return m_Instance;
	}

	public override void Initialize () {
		// Hiding during Awake postpones the base Start, so the back-key button is created on first
		// activation. Hide also releases any leftover effects.
		m_Instance = this;
		Hide ();
	}

	public override void Open ( string animationName ) {
		base.Open ( animationName );
	}
	
	public override void Close ( string animationName ) {
		base.Close ( animationName );
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	public void Show( bool isMultiPlaying ) {
		// Show does not touch State or ControllerEnabled; input stays off until Open or OnOpened
		// turns it on.
		gameObject.SetActive( true ) ;
		
		if ( PlayerMacaroonControl != null ) {
			PlayerMacaroonControl.gameObject.SetActive( true ) ;
			Transform tr = battleStatus.GetPlayerIconFrame();
	    	// Assigning parent keeps the world position. A null frame leaves the character at the
	    	// scene root.
	    	PlayerMacaroonControl.transform.parent = tr ;
			// The player's costume comes from save data.
			PlayerMacaroonControl.InitGameUI(CustomSaveData.save_field.macaroonCostume);
		}
		
		// マルチプレイ時にはライバルのマカロンも表示
		if( isMultiPlaying ) {
			if ( RivalMacaroonControl != null ) {
				RivalMacaroonControl.gameObject.SetActive( true ) ;
				Transform tr = battleStatus.GetRivalIconFrame();
		    	RivalMacaroonControl.transform.parent	= tr ;
				// The rival's costume is the matched rival's avatarIndex, cast to the costume enum
				// as is.
				RivalMacaroonControl.InitGameUI2( (MacaroonController.COSTUME)Singleton<MatchingController>.GetInstance().Rival.avatarIndex );
			}
		} else {
			if ( RivalMacaroonControl != null ) {
				RivalMacaroonControl.gameObject.SetActive( false ) ;
			}
		}
	}
	
	/// <summary>
	/// 消去
	/// </summary>
	public void Hide() {
		// Deactivating stops any running StartGetScore coroutine before its own release step, so
		// the explicit releases here clean up instead. The smoke and victory effects are left to
		// their own Release methods.
		ReleaseClearBonusEffect();
		ReleaseBurstEffect();
		ReleaseTimeUpEffect();
		gameObject.SetActive( false ) ;
		
		if ( PlayerMacaroonControl != null ) {
			// The player character is cleared with Clear(true); the rival is only deactivated, by
			// Show in single play.
			PlayerMacaroonControl.Clear( true );
		}
	}

	protected override void PlayOpenAnimation ( string animationName ) {
		base.PlayOpenAnimation ( animationName );
	}
	
	protected override void PlayCloseAnimation ( string animationName ) {
		base.PlayCloseAnimation ( animationName );
	}
	
	public override void OnOpened () {
		base.OnOpened ();
	}
	
	public override void OnClosed () {
		base.OnClosed ();
	}
	public override void OnEscape () {
		// This skips the base checks for BackKeyEnabled, transitions and the Opened state. It
		// still runs only while ControllerEnabled is true, because CheckTouch calls it.
		PressPause ();
	}

	public void PressPause()
	{
		//音消すとこに押すと何故かループするので対戦のみさせない
		if(!App.GameControl.IsMultiPlaying)
		{
			AppStateGame.Instance.HandleAppUIGamePause();
		}
	}

	/// <summary>
	/// レイアウト
	/// </summary>
	public void Layout( bool isMultiPlaying ) {
		// Battle status stays active in both modes, and its own SetLayout hides the rival parts.
		// Single play shows the back button and hides the rival frame.
		if( isMultiPlaying ) {
			backButton.SetActive( false ) ;
			battleStatus.gameObject.SetActive( true ) ;
			rivalCircleFrame.SetActive( true ) ;
		} else {
			backButton.SetActive( true ) ;
			battleStatus.gameObject.SetActive( true ) ;
			rivalCircleFrame.SetActive( false ) ;
		}
		// These start hidden so that their Show methods, which act only on an inactive object,
		// will play them.
		arrow.gameObject.SetActive( false );
		halo.gameObject.SetActive( false ) ;
		overlaySprite.gameObject.SetActive( false ) ;
		battleStatus.SetLayout( isMultiPlaying ) ;
		timeClock.SetLayout( isMultiPlaying ) ;
		// BottleUI and BackGroundUI are reached through Singleton.GetInstance rather than
		// serialized fields.
		Singleton<BottleUI>.GetInstance().SetLayout( isMultiPlaying ) ;
		Singleton<BackGroundUI>.GetInstance().SetLayout( isMultiPlaying ) ;
	}

	/// <summary>
	/// プレイヤー側サークル枠の座標を取得
	/// </summary>
	/// <returns>座標</returns>
	public Vector3 GetPlayerCircleFramePosition() {
		return playerCircleFrame.transform.position ;
	}
	/// <summary>
	/// プレイヤー側サークル枠の期待座標を画面座標得
	/// </summary>
	/// <returns>画面座標</returns>
	public Vector3 GetPlayerCircleFrameScreenPosition() {
		// Converts with Camera.main, not GUICamera, giving screen pixels. ShowArrow and ShowHalo
		// convert back with the same camera.
		return Camera.main.WorldToScreenPoint( GetPlayerCircleFramePosition() ) ;
	}


	/// <summary>
	/// ライバル側サークル枠の座標を取得
	/// </summary>
	/// <returns>座標</returns>
	public Vector3 GetRivalCircleFramePosition() {
		return rivalCircleFrame.transform.position ;
	}
	/// <summary>
	/// ライバル側サークル枠の期待座標を画面座標得
	/// </summary>
	/// <returns>画面座標</returns>
	public Vector3 GetRivalCircleFrameScreenPosition() {
		return Camera.main.WorldToScreenPoint( GetRivalCircleFramePosition() ) ;
	}

	/// <summary>
	/// 射出位置の座標を画面座標で取得
	/// </summary>
	/// <returns>画面座標</returns>
	public Vector3 GetShooterBallScreenPosition() {
		return Camera.main.WorldToScreenPoint( ballPosition.transform.position ) ;
	}

	/// <summary>
	/// 矢印の座標を画面座標で取得
	/// </summary>
	/// <returns>画面座標</returns>
	public Vector3 GetArrowScreenPosition() {
		return Camera.main.WorldToScreenPoint( arrow.transform.position ) ;
	}

	/// <summary>
	/// スコアラベルの座標を画面座標で取得
	/// </summary>
	/// <returns>画面座標</returns>
	public Vector3 GetScoreLabelScreenPosition() {
		return Camera.main.WorldToScreenPoint( scoreLabel.transform.position ) ;
	}

	/// <summary>
	/// 矢印は表示されているか?
	/// </summary>
	public bool ArrowIsActive() {
		return arrow.gameObject.activeSelf ;
	}

	/// <summary>
	/// 矢印の表示( 座標指定 , 仮 )
	/// </summary>
	/// <param name="screenPosition">Screen position. 画面座標</param>
	public void ShowArrow( Vector3 screenPosition ) {
		// Acts only while hidden, so repeated calls keep the first position; call HideArrow first
		// to move the arrow.
		if( !arrow.gameObject.activeSelf ) {
			arrow.gameObject.SetActive( true );
			Vector3	worldPosition	= Camera.main.ScreenToWorldPoint( screenPosition ) ;
			// The converted z is discarded and fixed at -10 for both the arrow and the halo.
			worldPosition.z = -10.0f ;
			arrow.Play( worldPosition ) ;
		}
	}

	/// <summary>
	/// 矢印の消去( 仮 )
	/// </summary>
	public void HideArrow() {
		// Stop runs before deactivation, the reverse of the show order.
		if( arrow.gameObject.activeSelf ) {
			arrow.Stop() ;
			arrow.gameObject.SetActive( false );
		}
	}	

	/// <summary>
	/// ハローは表示されているか?
	/// </summary>
	public bool HaloIsActive() {
		return halo.gameObject.activeSelf ;
	}

	/// <summary>
	/// ハローの表示
	/// </summary>
	public void ShowHalo( Vector3 screenPosition ) {
		// Same rule as the arrow: a visible halo ignores a new position until HideHalo runs.
		if( !halo.gameObject.activeSelf ) {
			halo.gameObject.SetActive( true ) ;
			Vector3	worldPosition	= Camera.main.ScreenToWorldPoint( screenPosition ) ;
			worldPosition.z = -10.0f ;
			halo.Play( worldPosition ) ;
		}
	}

	/// <summary>
	/// ハローの消去
	/// </summary>
	public void HideHalo() {
		if( halo.gameObject.activeSelf ) {
			halo.Stop() ;
			halo.gameObject.SetActive( false );
		}
	}	
	
	/// <summary>
	/// オーバーレイ表示
	/// </summary>
	public void ShowBlinkOverlay() {
		// The color resets to the start color. iTween.Stop clears any leftover tween, then a 0.5 s
		// tween ping-pongs between the start and end colors with no end of its own, writing and
		// committing the color on each step.
		if( !overlaySprite.gameObject.activeSelf ) {
			overlaySprite.gameObject.SetActive( true ) ;
			overlaySprite.color	= overlayStartColor ;
			
			iTween.Stop( overlaySprite.gameObject ) ;
			iTween.ValueTo( overlaySprite.gameObject , iTween.Hash( "from" , overlayStartColor ,
			                                                        "to" , overlayEndColor ,
			                                                        "time" , 0.5f ,
			                                                        "looptype" , iTween.LoopType.pingPong ,
																	"onupdate", (System.Action<Color>)( ( Color c ) => {
				overlaySprite.color	= c ;
				overlaySprite.Commit() ;
			} ) ) ) ;
		}
	}

	/// <summary>
	/// オーバーレイ消去
	/// </summary>
	public void HideBlinkOverlay() {
		if( overlaySprite.gameObject.activeSelf ) {
			// The looping tween must be stopped here, because nothing else ends it.
			iTween.Stop( overlaySprite.gameObject ) ;
			overlaySprite.gameObject.SetActive( false ) ;
		}
	}

	/// <summary>
	/// 煙エフェクトの生成
	/// </summary>
	public GameObject CreateBurstSmokeEffect( float per ) {
		// per is passed to the prefab's ParticleEffectAdjust.Init when the instance has that
		// component. Without it, the smoke spawns unadjusted.
		ParticleEffectAdjust	adjust	= null ;
		// Each call overwrites the field, so ReleaseBurstSmokeEffect destroys only the latest
		// instance.
		m_BurstSmokeEffect	= Instantiate( burstSmokeEffectPrefab ) as GameObject ;
		if( m_BurstSmokeEffect != null ) {
			adjust	= m_BurstSmokeEffect.GetComponent<ParticleEffectAdjust>() ;
		}
		if( adjust != null ) {
			adjust.Init( per ) ;
		}

		return m_BurstSmokeEffect ;
	}

	/// <summary>
	/// 煙エフェクトの開放
	/// </summary>
	public void ReleaseBurstSmokeEffect() {
		if( m_BurstSmokeEffect != null ) {
			Destroy( m_BurstSmokeEffect ) ;
			m_BurstSmokeEffect = null ;
		}
	}

	public GameObject CreateVictoryEffect()
	{
		m_VictoryEffect = Instantiate(victoryEffectPrefab) as GameObject;
		if(m_VictoryEffect!=null)
		{
			// Victory and time-up effects are moved to GameParams.SwfEffectPosition. Burst and
			// smoke effects keep the prefab's own position.
			m_VictoryEffect.transform.position = GameParams.SwfEffectPosition;
		}
		return m_VictoryEffect;
	}
	
	public void ReleaseVictoryEffect()
	{
		if(m_VictoryEffect!=null)
		{
			Destroy( m_VictoryEffect );
			m_VictoryEffect = null ;
		}
	}
	
	/// <summary>
	/// 爆発エフェクトの生成
	/// </summary>
	public GameObject CreateBurstEffect() {
		// Spawned at the prefab's position and returned so the caller can place it.
		m_BurstEffect	= Instantiate( burstEffectPrefab ) as GameObject ;

		return m_BurstEffect ;
	}

	/// <summary>
	/// 爆発エフェクトの開放
	/// </summary>
	public void ReleaseBurstEffect() {
		if( m_BurstEffect != null ) {
			Destroy( m_BurstEffect ) ;
			m_BurstEffect = null ;
		}
	}

	/// <summary>
	/// タイムアップエフェクトの生成
	/// </summary>
	public void CreateTimeUpEffect() {
		m_TimeUpEffect	= Instantiate( timeUpEffectPrefab ) as GameObject ;
		if(m_TimeUpEffect!=null)
		{
			m_TimeUpEffect.transform.position = GameParams.SwfEffectPosition;
		}
	}

	/// <summary>
	/// タイムアップエフェクトの開放
	/// </summary>
	public void ReleaseTimeUpEffect() {
		if( m_TimeUpEffect != null ) {
			Destroy( m_TimeUpEffect ) ;
			m_TimeUpEffect = null ;
		}
	}
	
	/// <summary>
	/// 全消し達成エフェクトの生成
	/// </summary>
	public void CreateClearBonusEffect(Vector3 pos) {
		
		GameObject obj = null ;
		// A bonus still showing makes way for this one.
		StopCoroutine( "StartGetScore" ) ;
		ReleaseClearBonusEffect();
		m_ClearBonusEffect	= Instantiate( clearBonusEffectPrefab ) as GameObject ;
		// The score text is a separate instance from the bonus effect and is released together
		// with it.
		obj = Instantiate( getScoreEffectPrefab ) as GameObject ;
		if( obj != null ) {
			m_GetScoreEffect = obj.GetComponent<exSpriteFont>() ;
		}
		if(m_ClearBonusEffect!=null)
		{
			// The effect sits 83 units above pos, and the text sits 58 units below (141 - 83). For
			// example, pos.y = 300 places the effect at 383 and the text at 242.
			m_ClearBonusEffect.transform.position = pos + (Vector3.up*83);
		}
		if(m_GetScoreEffect!=null)
		{
			pos.y -= 141-83 ;
			// Shows the bonus with a plus sign; a bonus of 1000 would read "+1000".
			m_GetScoreEffect.text = "+" + GameParams.AllDeleteBonus ;
			m_GetScoreEffect.transform.position = pos ;
			// Hidden until the coroutine reveals it after 0.2 s.
			m_GetScoreEffect.gameObject.SetActive( false ) ;
		}
		// Started by name so that StopCoroutine with the same name can cancel it on the next
		// bonus.
		StartCoroutine( "StartGetScore" ) ;
	}
	
	// スコアの加算表示
	private IEnumerator StartGetScore() {
		bool animationIsEnd	= false ;
		// Captured before the first wait, from the position CreateClearBonusEffect just set.
		Vector3	basePos	= m_GetScoreEffect.transform.localPosition ;
		
		yield return new WaitForSeconds( 0.2f ) ;
		m_GetScoreEffect.gameObject.SetActive( true ) ;
		iTween.ValueTo( m_GetScoreEffect.gameObject , iTween.Hash(
			"from" , 0.0f    ,
			"to"   , 1.0f    ,
			"time" , 0.25f   ,
			"easetype" , iTween.EaseType.easeOutBack ,
			"onupdate" ,
			    (System.Action<float>)( ( float v ) => {
					// Over 0.25 s the text rises 20 units and grows from scale 0 to 1, and
					// easeOutBack overshoots slightly before settling.
					m_GetScoreEffect.transform.localPosition	= Vector3.Lerp( basePos , basePos + Vector3.up * 20f , v ) ;
					m_GetScoreEffect.transform.localScale	= new Vector3( v , v , v ) ;
				} ) ,
			"oncomplete" ,
				(System.Action<float>)( ( float v ) => {
					animationIsEnd	= true ;
					// The risen position becomes the base for the fall.
					basePos	= m_GetScoreEffect.transform.localPosition ;
				} )
			)
		) ;
		// Waits frame by frame until the oncomplete callback sets the flag.
		while( animationIsEnd == false ) {
			yield return new WaitForEndOfFrame() ;
		}
		
		yield return new WaitForSeconds( 0.3f ) ;
		
		iTween.ValueTo( m_GetScoreEffect.gameObject , iTween.Hash(
			"from" , 1.0f    ,
			"to"   , 0.0f    ,
			"time" , 0.25f   ,
			"easetype" , iTween.EaseType.easeOutBack ,
			"onupdate" , (System.Action<float>)( ( float v ) => {
					// As v goes from 1 to 0, the text moves from the new base to 20 units below it
					// and shrinks to 0.
					m_GetScoreEffect.transform.localPosition	= Vector3.Lerp( basePos , basePos + Vector3.down * 20f , 1.0f - v ) ;
					m_GetScoreEffect.transform.localScale	= new Vector3( v , v , v ) ;
			} )
			)
		) ;

		// The 0.5 s wait covers the 0.25 s shrink before both objects are destroyed.
		yield return new WaitForSeconds( 0.5f ) ;
		ReleaseClearBonusEffect();
	}

	/// <summary>
	/// 全消し達成エフェクトの開放
	/// </summary>
	public void ReleaseClearBonusEffect() {
		// Each field is cleared after Destroy, so a second call does nothing even before the
		// deferred destruction happens.
		if( m_ClearBonusEffect != null ) {
			Destroy( m_ClearBonusEffect ) ;
			m_ClearBonusEffect	= null ;
		}
		if( m_GetScoreEffect != null ) {
			Destroy( m_GetScoreEffect.gameObject ) ;
			m_GetScoreEffect	= null ;
		}
	}
}
