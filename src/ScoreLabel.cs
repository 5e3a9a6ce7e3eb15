using UnityEngine;

/// <summary>
/// スコア表示
/// Shows a score in its exSpriteFont (the label field, else one on this object).
/// </summary>
public class ScoreLabel : MonoBehaviour
{
	[SerializeField]
	private exSpriteFont label;

	private int m_Score;

	public void SetScore( int score )
	{
		m_Score = score;
		if ( label == null )
		{
			label = GetComponent<exSpriteFont>();
		}
		if ( label != null )
		{
			label.text = m_Score.ToString();
		}
	}

	public void ResetScore()
	{
		SetScore( 0 );
	}
}
