/*
 * Reports the world position of the bottle's ball stock point and moves the bottle for single or
 * multiplayer layout.
 */
using UnityEngine;

/// <summary>
/// ボトルUI
/// </summary>
public class BottleUI : Singleton<BottleUI> {
	/// <summary> ボールの座標取得用のトランスフォーム </summary>
	private Transform	m_Trans = null ;

	/// <summary>
	/// ボールの座標取得
	/// </summary>
	public Vector3 GetBallPosition() {
		// The child is looked up on the first call and then cached. If it is missing, the lookup
		// runs again on every call and Vector3.zero is returned.
		if( m_Trans == null ) {
			m_Trans	= transform.FindChild( "Path/00_BallStockPoint" ) ;
		}
		if( m_Trans != null ) {
			return m_Trans.position ;
		}
		return Vector3.zero ;
	}

	/// <summary>
	/// レイアウト
	/// </summary>
	public void SetLayout( bool multi ) {
		if( multi ) {
			this.transform.localPosition	= new Vector3( -211 , 291.2f , 0 )  ;
		} else {
			this.transform.localPosition	= new Vector3( -211 , 336.75f , 0 )  ;
		}
	}
}
