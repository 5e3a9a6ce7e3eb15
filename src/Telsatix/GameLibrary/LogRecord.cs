/*
 * Holds one log event: the logger name, a numeric level, a message template with optional
 * arguments, an optional stack trace and exception, and the local time at construction. The text
 * is formatted each time message is read, not when the record is built.
 */
using System;
using System.Diagnostics;

namespace Telsatix.GameLibrary
{

public class LogRecord
{
	public LogRecord(string loggerName, int level, string message, object[] args, StackTrace stackTrace, Exception exception)
	{
		this.loggerName = loggerName;
		this.level = level;

		_message = message;
		_args = args;

		this.stackTrace = stackTrace;
		this.exception = exception;

		_time = DateTime.Now;
	}

	public string loggerName
	{
		get;
		private set;
	}

	public int level
	{
		get;
		private set;
	}

	public string levelName
	{
		get
		{
			return Logging.GetLevelName(level);
		}
	}

	public string message
	{
		get
		{
			// With no arguments the template is returned untouched, so braces need no escaping;
			// "hp {0}" with argument 5 gives "hp 5".
			if (_args != null && _args.Length >= 1)
				return string.Format(_message, _args);
			else
				return _message;
		}
	}

	public StackTrace stackTrace
	{
		get;
		private set;
	}

	public Exception exception
	{
		get;
		private set;
	}

	public DateTime time
	{
		get { return _time; }
	}

	private string _message;

	private object[] _args;

	private DateTime _time;
}

} // end namespace Telsatix.GameLibrary
