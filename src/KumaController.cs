using UnityEngine;

/// <summary>
/// クマのアニメーション
/// Plays its Animation clips by name ("wait", "lose", "ojama"); a clip played without keep goes
/// back to WAIT when it ends.
/// </summary>
public class KumaController : MonoBehaviour
{
	public enum ACTION
	{
		WAIT,		// 待機
		LOSE,		// 負け
		OJAMA,		// おじゃまが来た
	}

	private string m_NowAnimationName = string.Empty;

	// 終わったら待機に戻す
	private bool m_WaitBack;

	// アニメーション名を取得
	string GetActionName( ACTION kind )
	{
		switch ( kind )
		{
		case ACTION.LOSE:	return "lose";
		case ACTION.OJAMA:	return "ojama";
		}
		return "wait";
	}

	/// <summary>
	/// クリア (back to WAIT)
	/// </summary>
	public void Clear()
	{
		m_WaitBack = false;
		Play( ACTION.WAIT );
	}

	/// <summary>
	/// アニメーション: keep holds the action when its clip ends (LOSE); otherwise it goes back to
	/// WAIT.
	/// </summary>
	public void PlayAnim( ACTION kind, bool keep )
	{
		m_WaitBack = !keep && kind != ACTION.WAIT;
		Play( kind );
	}

	private void Play( ACTION kind )
	{
		m_NowAnimationName = GetActionName( kind );
		Animation anim = this.animation;
		if ( anim != null )
		{
			anim.Stop();
			anim.Play( m_NowAnimationName );
		}
	}

	void Update()
	{
		if ( m_WaitBack )
		{
			Animation anim = this.animation;
			if ( anim == null || !anim.IsPlaying( m_NowAnimationName ) )
			{
				m_WaitBack = false;
				Play( ACTION.WAIT );
			}
		}
	}
}
