// Stand-in for the bone-animation plug-in's component (SmoothMoves.BoneAnimation): it holds the
// last material swap asked of it. Nothing is drawn.
using UnityEngine;

namespace SmoothMoves
{
	public class BoneAnimation : MonoBehaviour
	{
		// The last SwapMaterial call's materials (null before any).
		public Material swappedFrom { get; private set; }
		public Material swappedTo { get; private set; }

		public void SwapMaterial(Material oldMaterial, Material newMaterial)
		{
			swappedFrom = oldMaterial;
			swappedTo = newMaterial;
		}
	}
}
