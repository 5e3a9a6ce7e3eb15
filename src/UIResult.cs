using UnityEngine;

/// <summary>
/// リザルト画面
/// On opening it shows the score of the game just finished (App.GetScore, read while the game's
/// BattleManager is still there).
/// </summary>
public class UIResult : UIScreen
{
    [SerializeField]
    private exSpriteFont m_ScoreLabel;

    private int m_Score;

    public int Score
    {
        get { return m_Score; }
    }

    public override void Open()
    {
        m_Score = App.GetScore();
        if (m_ScoreLabel != null)
        {
            m_ScoreLabel.text = m_Score.ToString();
        }
        base.Open();
    }
}
