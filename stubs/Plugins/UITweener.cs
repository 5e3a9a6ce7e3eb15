// Stand-in for the UI kit's tween component base (UITweener): it does not animate; it counts the
// Reset() calls made on it. Add it (or a subclass) to an object as any component.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public int resetCount { get; private set; }

	/// <summary>Back to the tween's start.</summary>
	public void Reset()
	{
		resetCount++;
	}
}
