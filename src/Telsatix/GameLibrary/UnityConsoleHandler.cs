/*
 * Sends records to the Unity console by level: below 30 through Debug.Log, 30 to 39 as warnings,
 * and 40 and above as errors.
 */
using UnityEngine;

namespace Telsatix.GameLibrary
{
public class UnityConsoleHandler : LogHandler
{
    public UnityConsoleHandler()
    {
    }

    protected override void Emit(LogRecord record)
    {
        if (record.level < 30)
        {
            Debug.Log(Format(record));
        }
        else if (record.level < 40)
        {
            Debug.LogWarning(Format(record));
        }
        else
        {
            Debug.LogError(Format(record));
        }
    }
}

} // end namespace Telsatix.GameLibrary
