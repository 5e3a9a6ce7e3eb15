using UnityEngine;

/// <summary>
/// 警告バーの点滅
/// Blinks the colour of its exSprite (else of its Renderer's material) between its own colour
/// and blinkColor, once every blinkTime seconds there and back.
/// </summary>
public class WarningFrameColor : MonoBehaviour
{
	[SerializeField]
	private Color blinkColor = new Color( 1.0f, 0.2f, 0.2f, 1.0f );
	[SerializeField]
	private float blinkTime = 0.5f;

	private exSprite m_Sprite;
	private Renderer m_Render;
	private Color m_BaseColor;
	private bool m_HasBaseColor;
	private bool m_Playing;
	private float m_Elapsed;

	/// <summary>
	/// 点滅開始 (called each frame of a warning; a running blink goes on)
	/// </summary>
	public void Play()
	{
		if ( m_Playing )
		{
			return;
		}
		ReadBaseColor();
		m_Playing = true;
		m_Elapsed = 0.0f;
	}

	/// <summary>
	/// 点滅停止: reset puts its own colour back at once, else the colour stays as it is.
	/// </summary>
	public void Clear( bool reset )
	{
		m_Playing = false;
		if ( reset && m_HasBaseColor )
		{
			SetColor( m_BaseColor );
		}
	}

	void Update()
	{
		if ( !m_Playing )
		{
			return;
		}
		m_Elapsed += Time.deltaTime;
		SetColor( Color.Lerp( m_BaseColor, blinkColor, Mathf.PingPong( m_Elapsed / blinkTime, 1.0f ) ) );
	}

	private void ReadBaseColor()
	{
		if ( m_HasBaseColor )
		{
			return;
		}
		m_Sprite = GetComponent<exSprite>();
		m_Render = this.renderer;
		if ( m_Sprite != null )
		{
			m_BaseColor = m_Sprite.color;
		}
		else if ( m_Render != null )
		{
			m_BaseColor = m_Render.material.color;
		}
		else
		{
			m_BaseColor = Color.white;
		}
		m_HasBaseColor = true;
	}

	private void SetColor( Color c )
	{
		if ( m_Sprite != null )
		{
			m_Sprite.color = c;
		}
		else if ( m_Render != null )
		{
			m_Render.material.color = c;
		}
	}
}
