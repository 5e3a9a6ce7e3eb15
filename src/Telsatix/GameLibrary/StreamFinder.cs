/** @file   StreamFinder.cs
 *  @brief  按路径查找流
 */

using System.IO;

namespace Telsatix.GameLibrary
{
	/// <summary>
	/// 按路径查找流。
	/// </summary>
	public interface IStreamFinder
	{
		Stream FindStream(string path, StreamAccess streamAccess);
		bool isReadOnly { get; }
	}

	/// <summary>
	/// These call FindStream with StreamAccess.Read or StreamAccess.Write; the result for a missing
	/// path depends on the IStreamFinder implementation.
	/// </summary>
	public static class StreamFinderExtensionMethods
	{
		public static Stream FindInputStream(this IStreamFinder finder, string path)
		{
			return finder.FindStream(path, StreamAccess.Read);
		}

		public static Stream FindOutputStream(this IStreamFinder finder, string path)
		{
			return finder.FindStream(path, StreamAccess.Write);
		}
	}
}
