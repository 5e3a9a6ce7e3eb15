using UnityEngine;

/// <summary>
/// 角度計算と入力判定
/// Input reads the first touch, or mouse button 0 in the editor.
/// </summary>
public static class Utility
{
	/// <summary>
	/// 0以上360未満にする (-90 gives 270, 370 gives 10)
	/// </summary>
	public static float NormalizeDegree(float degree)
	{
		degree = degree % 360.0f;
		if (degree < 0.0f)
		{
			degree += 360.0f;
		}
		return degree;
	}

	/// <summary>
	/// The signed turn from a to b, b - a, taken the short way round: -180 (exclusive) to 180.
	/// CalculateDiffDegree(350, 10) is 20, CalculateDiffDegree(10, 350) is -20.
	/// </summary>
	public static float CalculateDiffDegree(float a, float b)
	{
		float diff = NormalizeDegree(b - a);
		if (diff > 180.0f)
		{
			diff -= 360.0f;
		}
		return diff;
	}

	// 押した瞬間
	public static bool TouchDown()
	{
		if (Application.isEditor)
		{
			return Input.GetMouseButtonDown(0);
		}
		return Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began;
	}

	// 押している間 (押した瞬間も含む)
	public static bool Touching()
	{
		if (Application.isEditor)
		{
			return Input.GetMouseButton(0);
		}
		if (Input.touchCount <= 0)
		{
			return false;
		}
		TouchPhase phase = Input.touches[0].phase;
		return phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary;
	}

	// 離した瞬間
	public static bool TouchUp()
	{
		if (Application.isEditor)
		{
			return Input.GetMouseButtonUp(0);
		}
		if (Input.touchCount <= 0)
		{
			return false;
		}
		TouchPhase phase = Input.touches[0].phase;
		return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
	}
}
