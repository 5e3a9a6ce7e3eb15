/** @file   Logger.cs
 *  @brief  Logger class for Logging support.
 */

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Telsatix.GameLibrary
{

public class Logger
{
    public Logger(string name)
    {
        this.name = name;

        this.minLevel = 0;
    }

    public string name
    {
        get;
        private set;
    }

    public int minLevel
    {
        get;
        set;
    }

    public bool IsEnabledForLevel(int level)
    {
       // A level passes only if it is above Logging.disabledLevel and at least minLevel. With both
       // at 0, level 0 is dropped and 10 passes; with disabledLevel 20, INFO and lower are
       // dropped.
       return level > Logging.disabledLevel && level >= minLevel;
    }

    public void AddHandler(LogHandler handler)
    {
        _handlers.Add(handler);
    }

    public void RemoveHandler(LogHandler handler)
    {
        _handlers.Remove(handler);
    }

    public void AddFilter(LogFilter filter)
    {
        // Filters combine into one multicast delegate. Log invokes each one through
        // GetInvocationList, because invoking the combined delegate returns only the last result;
        // a record must pass every filter.
        _filter += filter;
    }

    public void RemoveFilter(LogFilter filter)
    {
        _filter -= filter;
    }

    //--

    public void Log(int level, string message, params object[] args)
    {
        Log(level, message, args, null, null);
    }

    public void LogDebug(string message, params object[] args)
    {
        // The fixed levels 10 to 50 match the names DEBUG to CRITICAL registered in Logging.
        Log(10, message, args, null, null);
    }

    public void LogInfo(string message, params object[] args)
    {
        Log(20, message, args, null, null);
    }

    public void LogWarning(string message, params object[] args)
    {
        Log(30, message, args, null, null);
    }

    public void LogError(string message, params object[] args)
    {
        Log(40, message, args, null, null);
    }

    public void LogCritical(string message, params object[] args)
    {
        Log(50, message, args, null, null);
    }

    public void LogException(Exception exception, string message, params object[] args)
    {
        Log(40, message, args, null, exception);
    }

    public void Log(int level, string message, object[] args, StackTrace stackTrace, Exception exception)
    {
        // Each call builds one LogRecord, which this logger's handlers and all its ancestors
        // share.
        Log(new LogRecord(name, level, message, args, stackTrace, exception), true);
    }

    private void Log(LogRecord record, bool notifyParents)
    {
        if (!IsEnabledForLevel(record.level))
            return;

        // Apply logger's own filter.
        if (_filter != null && System.Array.Exists(_filter.GetInvocationList(), f => !((LogFilter)f)(record)))
            return;

        foreach (LogHandler handler in _handlers)
        {
            handler.Handle(record);
        }

        // Notify parent loggers.
        if (notifyParents)
        {
            // A record on "ui.menu.button" also goes to "ui.menu" and then "ui", and each applies
            // its own level and filter checks; "root" gets it only for names starting with
            // "root.".
            foreach (Logger logger in Logging.GetParentLoggers(name))
            {
                // Passing false stops each ancestor from walking the chain again, since this loop
                // already visits every ancestor.
                logger.Log(record, false);
            }
        }
    }

    // --

    private List<LogHandler> _handlers = new List<LogHandler>();

    private LogFilter _filter;
}

} // end namespace Telsatix.GameLibrary
