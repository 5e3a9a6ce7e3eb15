using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// シューター
/// The queue of the next balls, children of the shooter: the first (the current ball) at its
/// position, the next ones stepped by nextBallOffset. Colours come from the player's ring, item
/// balls from GameController.BonusItems.
/// </summary>
public class Shooter : MonoBehaviour
{
	// 待機するボールの数 (今のボールを含む)
	[SerializeField]
	private int ballCount = 2;
	// 次のボールの位置 (ローカル)
	[SerializeField]
	private Vector3 nextBallOffset = new Vector3(-80.0f, -40.0f, 0.0f);

	private List<Ball> m_Balls = new List<Ball>();
	private Circle m_Circle;

	/// <summary>
	/// 初期化: empties the queue.
	/// </summary>
	public void Init()
	{
		foreach (Ball ball in m_Balls)
		{
			if (ball != null)
			{
				Destroy(ball.gameObject);
			}
		}
		m_Balls.Clear();
		m_Circle = null;
	}

	// プレイヤーのサークル (AppStateGameのものはprivateなのでタグで探す)
	private Circle PlayerCircle
	{
		get
		{
			if (m_Circle == null)
			{
				if (BattleManager.GetInstance() != null && BattleManager.GetInstance().playerCircle != null)
				{
					m_Circle = BattleManager.GetInstance().playerCircle;
				}
				else
				{
					GameObject obj = GameObject.FindGameObjectWithTag("Circle");
					if (obj != null)
					{
						m_Circle = obj.GetComponent<Circle>();
					}
				}
			}
			return m_Circle;
		}
	}

	// サークルに残っている色
	private List<int> GetCircleColors()
	{
		var colors = new List<int>();
		Circle circle = PlayerCircle;
		if (circle != null && circle.balls != null)
		{
			foreach (Ball ball in circle.balls)
			{
				if (ball.id < BallGenerator.COLOR_NUM && !ball.removing && !colors.Contains(ball.id))
				{
					colors.Add(ball.id);
				}
			}
		}
		return colors;
	}

	/// <summary>
	/// Fills the queue up to ballCount: an item ball (id 5) for each bonus item, in turn (each is
	/// used up), else a colour the ring still holds. Nothing is added while the ring holds no colour.
	/// </summary>
	public void GenerateBalls()
	{
		List<int> colors = GetCircleColors();
		List<Item.Type> bonusItems = App.GameControl.BonusItems;

		while (m_Balls.Count < ballCount)
		{
			int id;
			if (bonusItems != null && bonusItems.Count > 0)
			{
				bonusItems.RemoveAt(0);
				id = 5;
			}
			else if (colors.Count > 0)
			{
				id = colors[Random.Range(0, colors.Count)];
			}
			else
			{
				break;
			}

			Ball ball = BallGenerator.GenerateBall(id, BallGenerator.OWNER.PLAYER);
			ball.transform.parent = transform;
			ball.PlayGrowingAnimation();
			m_Balls.Add(ball);
		}
		Arrange();
	}

	// 今のボール (キューの先頭), null when empty
	public Ball GetCurrentBall()
	{
		return m_Balls.Count > 0 ? m_Balls[0] : null;
	}

	/// <summary>
	/// The current ball leaves the queue (the caller adds it to the ring or lets it fly).
	/// </summary>
	public void Shoot()
	{
		if (m_Balls.Count > 0)
		{
			m_Balls.RemoveAt(0);
			Arrange();
		}
	}

	/// <summary>
	/// Drops and destroys the queued colours the ring no longer holds; with an empty ring every
	/// queued ball goes.
	/// </summary>
	public void RemoveInvalidBalls()
	{
		Circle circle = PlayerCircle;
		bool empty = (circle == null || circle.balls == null || circle.balls.Count <= 0);
		List<int> colors = GetCircleColors();

		for (int i = m_Balls.Count - 1; i >= 0; i--)
		{
			Ball ball = m_Balls[i];
			if (ball == null)
			{
				m_Balls.RemoveAt(i);
				continue;
			}
			if (empty || (ball.id < BallGenerator.COLOR_NUM && !colors.Contains(ball.id)))
			{
				m_Balls.RemoveAt(i);
				Destroy(ball.gameObject);
			}
		}
		Arrange();
	}

	/// <summary>
	/// 連鎖ボーナス: the current ball becomes the blast ball (id 7); chain is the chain that earned
	/// it (capped at 5 by the caller).
	/// </summary>
	public void MakeBlastBall(int chain)
	{
		Ball ball = GetCurrentBall();
		if (ball != null)
		{
			ball.Init(7, Constants.ballSpriteNames[7]);
			ball.PlayGrowingAnimation();
		}
	}

	// 並べる
	private void Arrange()
	{
		for (int i = 0; i < m_Balls.Count; i++)
		{
			m_Balls[i].transform.localPosition = nextBallOffset * i;
		}
	}
}
