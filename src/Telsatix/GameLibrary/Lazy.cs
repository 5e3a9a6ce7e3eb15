/** @file   Lazy.cs
 *  @brief  遅延評価される値
 */

namespace Telsatix.GameLibrary
{
	/// <summary>
	/// Produces a value only when called, so costly values are built only when needed.
	/// </summary>
	public delegate T Lazy<T>();
}
