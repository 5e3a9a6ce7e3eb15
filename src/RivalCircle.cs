using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ライバルのサークル
/// Mirrors the rival's ring from the ids it sends; it never erases on its own. Its balls are
/// RIVAL balls, seen by the camera tagged "RivalCircleCamera".
/// </summary>
public class RivalCircle : Circle
{
	// 回転はしない (Repositionは補正後の角度を返すので、元の角度を渡し続ける)
	private float m_Rotation = 0.0f;

	public override BallGenerator.OWNER ballOwner {
		get {
			return BallGenerator.OWNER.RIVAL;
		}
	}

	public override Camera circleCamera {
		get {
			if (_circleCamera == null) {
				_circleCamera = GameObject.FindGameObjectWithTag("RivalCircleCamera").camera;
			}
			return _circleCamera;
		}
	}

	/// <summary>
	/// Replaces the ring with new RIVAL balls of these ids; the old balls are destroyed. An empty
	/// array leaves an empty ring.
	/// </summary>
	public void InitCircle(int[] ids) {
		rivalFlag = true;

		if (balls != null) {
			foreach (var ball in balls) {
				if (ball != null) {
					Destroy(ball.gameObject);
				}
			}
		}

		var newBalls = new List<Ball>();
		if (ids != null) {
			foreach (var id in ids) {
				newBalls.Add(BallGenerator.GenerateBall(id, ballOwner));
			}
		}

		if (newBalls.Count > 0) {
			InitCircle(newBalls.ToArray());
		} else {
			balls = new LinkedList<Ball>();
		}
	}

	/// <summary>
	/// A new ball of that id (6: an ojama block) flies in from the ring's centre to a random place.
	/// </summary>
	public void _AddBall(int id) {
		Ball ball = BallGenerator.GenerateBall(id, ballOwner);
		ball.transform.position = transform.position;

		if (balls.Count > 0) {
			AddBlockBall(Random.Range(0, balls.Count), ball);
		} else {
			balls.AddLast(ball);
			ball.transform.parent = transform;
			ball.PlayGrowingAnimation();
		}
		Reposition(m_Rotation);
	}

	// 相手のサークルは誰も並べないので自分で並べる (not once the game's clean-up destroyed its balls)
	void LateUpdate() {
		if (balls != null && balls.Count > 0 && balls.First.Value != null) {
			Reposition(m_Rotation);
		}
	}
}
