/** @file   StreamAccess.cs
 *  @brief  How a found stream is to be used.
 */

namespace Telsatix.GameLibrary
{
	public enum StreamAccess
	{
		Read,
		Write,
	}
}
