/** @file   LogFormatter.cs
 *  @brief  Turns a log record into the text a handler writes.
 */

namespace Telsatix.GameLibrary
{
	public delegate string LogFormatter(LogRecord record);
}
