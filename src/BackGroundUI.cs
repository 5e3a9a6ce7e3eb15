/*
 * Scrolls six cloud objects leftward across the sky and wraps each one back to the right. It also
 * shifts the whole background for single or multiplayer layout. Start caches the clouds by child
 * path, and Update moves each one every frame at the speed stored at its index.
 */
using UnityEngine;

/// <summary>
/// 背景
/// </summary>
public class BackGroundUI : Singleton<BackGroundUI> {
	private GameObject[]	m_CloudObj	= new GameObject[6] ;
	/// <summary> 雲の速度 </summary>
	public float[]			CloudSpeed	= new float[6] ;
	/// <summary> セットされている雲の位置の最小値 </summary>
	public float			CloudMin	= -400 ;
	/// <summary> セットされている雲の位置の最大値 </summary>
	public float			CloudMax	= 400 ;

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start() {
		for( int i=0 ; 6>i ; i++ ) {
			// The index is zero-padded to two digits, so i = 3 looks up "Layer_Sky/Cloud03"; the
			// children Cloud00 to Cloud05 are expected under this transform.
			m_CloudObj[i]	= transform.FindChild( "Layer_Sky/Cloud" + i.ToString("D2") ).gameObject ;
		}
	}

	/// <summary>
	/// レイアウト
	/// </summary>
	public void SetLayout( bool multi ) {
		if( multi ) {
			this.transform.localPosition	= new Vector3( 0 , -126.49f , 0 ) ;
		} else {
			this.transform.localPosition	= new Vector3( 0 , -81.1f , 0 ) ;
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update () {
		Vector3		vPos	= Vector3.zero ;
		for( int i=0 ; 6>i ; i++ ) {
			if( m_CloudObj[i] != null ) {
				vPos	= m_CloudObj[i].transform.position ;
				// CloudSpeed is in units per second against world x. For example, a speed of 50
				// over a 0.02 s frame moves the cloud 1 unit left.
				vPos.x	-= CloudSpeed[i] * Time.deltaTime ;
				// A wrapped cloud jumps to exactly CloudMax without carrying its overshoot, so
				// with the defaults a cloud at -401 reappears at 400.
				if( CloudMin >= vPos.x ) {
					vPos.x	= CloudMax ;
				}
				m_CloudObj[i].transform.position	= vPos ;
			}
		}
	}
}
