// Stand-in for the UI kit's math helpers (NGUIMath): widgets have no size here.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>Bounds of zero size at the transform's world position.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return new Bounds(trans.position, Vector3.zero);
	}
}
