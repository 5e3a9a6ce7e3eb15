/** @file   LogHandler.cs
 *  @brief  Handler objects. They dispatch formatted log messages to specific
 *          destinations.
 */



namespace Telsatix.GameLibrary
{
public abstract class LogHandler
{
    public LogHandler()
    {
        // By default every level passes, and the formatter returns the record's message text
        // unchanged.
        formatter = DefaultFormatter;

        minLevel = 0;
    }

    public LogFormatter formatter
    {
        get;
        set;
    }

    public int minLevel
    {
        get;
        set;
    }

    public void AddFilter(LogFilter filter)
    {
        // Filters build up in one multicast delegate; Handle checks each one separately and drops
        // the record if any returns false.
        _filter += filter;
    }

    public void RemoveFilter(LogFilter filter)
    {
        _filter -= filter;
    }

    public void Handle(LogRecord record)
    {
        // Levels below this handler's own minLevel are dropped, independently of the logger's
        // minLevel.
        if (record.level < minLevel)
            return;

        // Apply handler's own filter.
        if (_filter != null && System.Array.Exists(_filter.GetInvocationList(), f => !((LogFilter)f)(record)))
            return;

        Emit(record);
    }

    protected string Format(LogRecord record)
    {
        return formatter(record);
    }

    protected abstract void Emit(LogRecord record);

    private LogFilter _filter;

    // --

    static LogFormatter DefaultFormatter =
        (LogRecord record) => record.message;
}

} // end namespace Telsatix.GameLibrary
