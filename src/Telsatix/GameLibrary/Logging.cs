/** @file   Logging.cs
 *  @brief  Logging support.
 */

using System;
using System.Collections.Generic;

namespace Telsatix.GameLibrary
{

public static class Logging
{
    /// <summary>
    /// At start only the six standard levels have names, and disabledLevel 0 lets through only
    /// records above level 0.
    /// </summary>
    static Logging()
    {
        _loggers = new Dictionary<string, Logger>();
        _levelNames = new Dictionary<int, string>
        {
            { 0, "NOTSET" }, { 10, "DEBUG" }, { 20, "INFO" },
            { 30, "WARNING" }, { 40, "ERROR" }, { 50, "CRITICAL" }
        };
        _disabledLevel = 0;
    }

    public static int disabledLevel
    {
        get
        {
            return _disabledLevel;
        }
        set
        {
            // A negative value throws AssertionException and leaves the current level unchanged.
            Contract.AssertGreaterEqual(value, 0);

            _disabledLevel = value;
        }
    }

    public static Logger GetLogger(string name)
    {
        // A logger is created on its first request and cached by exact name, so every later call
        // with that name returns the same instance.
        return _loggers.GetValueOrAddDefault(name, () => new Logger(name));
    }

    public static Logger GetLogger()
    {
        // The root logger is just the one named "root"; loggers with dotted names forward to it
        // only if their name starts with "root.".
        return GetLogger("root");
    }

    public static string GetLevelName(int level)
    {
        string name;

        if (_levelNames.TryGetValue(level, out name))
        {
            return name;
        }

        // An unregistered level gets a generated name: 25 gives "Level 25".
        return string.Format("Level {0}", level);
    }

    public static void AddLevelName(int level, string name)
    {
        // Replaces any existing name, including the built-in ones.
        _levelNames[level] = name;
    }

    public static IEnumerable<Logger> GetParentLoggers(string loggerName)
    {
        foreach (var parentName in GetParentLoggerNames(loggerName))
        {
            // A missing parent is created here, so logging under a dotted name registers a logger
            // for each prefix.
            var parent = GetLogger(parentName);
            if (parent != null)
                yield return parent;
        }
    }

    //--

    public static void Log(int level, string message, params object[] args)
    {
        // These static helpers log through the root logger, using the same fixed levels as Logger.
        GetLogger().Log(level, message, args, null, null);
    }

    public static void LogDebug(string message, params object[] args)
    {
        GetLogger().Log(10, message, args, null, null);
    }

    public static void LogInfo(string message, params object[] args)
    {
        GetLogger().Log(20, message, args, null, null);
    }

    public static void LogWarning(string message, params object[] args)
    {
        GetLogger().Log(30, message, args, null, null);
    }

    public static void LogError(string message, params object[] args)
    {
        GetLogger().Log(40, message, args, null, null);
    }

    public static void LogCritical(string message, params object[] args)
    {
        GetLogger().Log(50, message, args, null, null);
    }

    public static void LogException(System.Exception exception, string message, params object[] args)
    {
        GetLogger().Log(40, message, args, null, exception);
    }
    //--

    private static IEnumerable<string> GetParentLoggerNames(string name)
    {
        while (true)
        {
            // Removes one segment per step, so "a.b.c" yields "a.b" and then "a"; a name with no
            // dot yields nothing.
            int lastDotIndex = name.LastIndexOf('.');

            if (lastDotIndex == -1)
                yield break;

            name = name.Substring(0, lastDotIndex);
            yield return name;
        }
    }
    //--

    private static Dictionary<string, Logger> _loggers;

    private static Dictionary<int, string> _levelNames;

    private static int _disabledLevel;
}

} // end namespace Telsatix.GameLibrary
