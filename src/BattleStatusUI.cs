/*
 * Drives the battle HUD: the player and rival score counters, their name and rank labels, and
 * their icon frames. GameUI turns the rival half on or off through SetLayout and parents the
 * macaroon characters under the frames returned by the two getters. The score and status setters
 * pass values straight to the labels.
 */
using UnityEngine;

/// <summary>
/// 対戦時ステータス
/// </summary>
public class BattleStatusUI : Singleton<BattleStatusUI> {
	[SerializeField]
	private ScoreLabel	scoreLabel ;
	[SerializeField]
	private ScoreLabel	rivalScoreLabel ;
	[SerializeField]
	private exSpriteFont playerNameLabel ;
	[SerializeField]
	private exSpriteFont	playerRankLabel ;
	[SerializeField]
	private exSpriteFont rivalNameLabel ;
	[SerializeField]
	private exSpriteFont	rivalRankLabel ;
	[SerializeField]
	private exSprite	playerIconFrame ;
	[SerializeField]
	private exSprite	rivalIconFrame ;
	
	
	[SerializeField]
	private GameObject	playerScoreObj ;
	[SerializeField]
	private GameObject	playerCharaObj ;
	
	[SerializeField]
	private GameObject	rivalScoreObj ;
	[SerializeField]
	private GameObject	rivalCharaObj ;




	/// <summary>
	/// リセット
	/// </summary>
	public void Reset() {
		// Both counters are cleared, including the rival one that single play hides.
		scoreLabel.ResetScore() ;
		rivalScoreLabel.ResetScore() ;
	}

	/// <summary>
	/// レイアウト
	/// </summary>
	public void SetLayout( bool multi ) {
		// The player positions are identical in both branches. The mode only decides whether the
		// rival score and character objects are shown.
		if( multi ) {
			playerCharaObj.transform.localPosition	= new Vector3( -168 , -562 , 0 )  ;
			playerScoreObj.transform.localPosition	= new Vector3( 5 , -574 , 0 )  ;
			rivalScoreObj.SetActive(true) ;
			rivalCharaObj.SetActive(true) ;
		} else {
			playerCharaObj.transform.localPosition	= new Vector3( -168 , -562 , 0 )  ;
			playerScoreObj.transform.localPosition	= new Vector3( 5 , -574 , 0   )  ;
			rivalScoreObj.SetActive(false) ;
			rivalCharaObj.SetActive(false) ;
		}
	}

	/// <summary>
	/// プレイヤーのスコアをセット
	/// </summary>
	public void SetScore( int score ) {
		scoreLabel.SetScore( score ) ;
	}

	/// <summary>
	/// ライバルのスコアをセット
	/// </summary>
	public void SetRivalScore( int score ) {
		rivalScoreLabel.SetScore( score ) ;
	}

	/// <summary>
	/// プレイヤーのステータスをセット
	/// </summary>
	public void SetPlayerStatus( string playerName , string rank ) {
		// A null or empty name is replaced by a common message from App.UI, so an unnamed player
		// still gets a label.
		if( string.IsNullOrEmpty( playerName ) ) {
			playerName	= App.UI.GetCommonMessage( Message.Common_msg.ME ) ;
		}
		// The name and rank labels are optional and are skipped when unassigned. The score labels,
		// by contrast, are used without a null check in Reset and the score setters.
		if( playerNameLabel != null ) {
			playerNameLabel.text	= playerName ;
		}
		if( playerRankLabel != null ) {
			playerRankLabel.text	= rank ;
		}
	}

	/// <summary>
	/// ライバルのステータスをセット
	/// </summary>
	public void SetRivalStatus( string name , string rank ) {
		// Rival values are written exactly as given, with no fallback for an empty name.
		if( rivalNameLabel != null ) {
			rivalNameLabel.text	= name ;
		}
		if( rivalRankLabel != null ) {
			rivalRankLabel.text	= rank ;
		}
	}
	
	/// <summary>
	/// Returns null when no frame sprite is assigned. GameUI.Show assigns the result as a parent,
	/// and a null parent places the character at the scene root.
	/// </summary>
	public Transform GetPlayerIconFrame() {
		if(playerIconFrame!=null) {
			return playerIconFrame.transform;
		}
		return null;
	}
	public Transform GetRivalIconFrame() {
		if(rivalIconFrame!=null) {
			return rivalIconFrame.transform;
		}
		return null;
	}
}
