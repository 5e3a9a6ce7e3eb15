/** @file   LogFilter.cs
 *  @brief  Filter applied to log records by loggers and handlers.
 */

namespace Telsatix.GameLibrary
{
	/// <summary>
	/// Returns true to keep the record, false to drop it.
	/// </summary>
	public delegate bool LogFilter(LogRecord record);
}
