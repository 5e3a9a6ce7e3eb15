/** @file   AttachChildOptions.cs
 *  @brief  Options of UnityUtility.AttachChild.
 */

using System;

namespace Telsatix.GameLibrary
{
	/// <summary>
	/// Keep* restore the child's local value after reparenting; Reset* set it to the identity
	/// value afterwards.
	/// </summary>
	[Flags]
	public enum AttachChildOptions
	{
		None				= 0,
		KeepLocalPosition	= 1 << 0,
		KeepLocalRotation	= 1 << 1,
		KeepLocalScale		= 1 << 2,
		ResetLocalPosition	= 1 << 3,
		ResetLocalRotation	= 1 << 4,
		ResetLocalScale		= 1 << 5,
		ResetLocalTransform	= ResetLocalPosition | ResetLocalRotation | ResetLocalScale,
	}
}
