using UnityEngine;

/// <summary>
/// ボール生成
/// Makes the ids of a new ring and the Ball objects (the "Ball" prefab from Resources).
/// </summary>
public static class BallGenerator
{
	public enum OWNER
	{
		PLAYER,
		RIVAL,
	}

	/// <summary>
	/// The ids of the ring last requested.
	/// </summary>
	public class BallData
	{
		public int[] ballIds = new int[0];
	}

	public static BallData ball_data = new BallData();

	// 色の数 (id 0-4)
	public const int COLOR_NUM = 5;

	// 所有者ごとのレイヤー (カメラの描き分け)
	public const int PLAYER_LAYER = 8;
	public const int RIVAL_LAYER = 9;

	/// <summary>
	/// New ring ids at once: 8 balls at step 0, two more a step, at most 16 (under the warning
	/// count 21); colours 0-4 with never three alike in a row, also across the wrap-around.
	/// </summary>
	public static void RequestNewCircleData(int step)
	{
		int count = Mathf.Min(8 + 2 * Mathf.Max(step, 0), 16);
		int[] ids = new int[count];
		var candidates = new System.Collections.Generic.List<int>();

		for (int i = 0; i < count; i++)
		{
			candidates.Clear();
			for (int c = 0; c < COLOR_NUM; c++)
			{
				// 直前の2つと3連にならない
				if (i >= 2 && ids[i - 1] == c && ids[i - 2] == c)
				{
					continue;
				}
				// 最後のボールは先頭と繋がる
				if (i == count - 1 && count >= 3)
				{
					if (ids[i - 1] == c && ids[0] == c)
					{
						continue;
					}
					if (ids[0] == c && ids[1] == c)
					{
						continue;
					}
				}
				candidates.Add(c);
			}
			ids[i] = candidates[Random.Range(0, candidates.Count)];
		}

		ball_data.ballIds = ids;
	}

	/// <summary>
	/// A new ball of that id, on the owner's layer, at the prefab's place in the scene root.
	/// </summary>
	public static Ball GenerateBall(int id, OWNER owner)
	{
		GameObject prefab = Resources.Load("Ball") as GameObject;
		GameObject obj = Object.Instantiate(prefab) as GameObject;
		Ball ball = obj.GetComponent<Ball>();
		ball.Init(id, Constants.ballSpriteNames[id]);

		int layer = (owner == OWNER.PLAYER) ? PLAYER_LAYER : RIVAL_LAYER;
		foreach (Transform t in obj.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = layer;
		}
		return ball;
	}
}
