using UnityEngine;

/// <summary>
/// 共通関数
/// </summary>
public static class Common
{
	/// <summary>
	/// Bezier curve through the control points at t (0 to 1), by repeated interpolation; three
	/// points give the quadratic curve: (1-t)^2 p0 + 2t(1-t) p1 + t^2 p2.
	/// </summary>
	public static Vector3 Bezier(Vector3[] points, float t)
	{
		Vector3[] work = (Vector3[])points.Clone();
		for (int n = work.Length - 1; n > 0; n--)
		{
			for (int i = 0; i < n; i++)
			{
				work[i] = Vector3.Lerp(work[i], work[i + 1], t);
			}
		}
		return work[0];
	}
}
