/*
 * Writes each accepted record, passed through the formatter, as one line to a StreamWriter over
 * the given stream. Close and Dispose dispose the writer and, with it, the stream.
 */
using System;
using System.IO;
using System.Text;

namespace Telsatix.GameLibrary
{

public class StreamHandler : LogHandler, IDisposable
{
    public StreamHandler(Stream stream, Encoding encoding)
    {
        _writer = new StreamWriter(stream, encoding);
    }

    ~StreamHandler()
    {
        Dispose(false);
    }

    public void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void Emit(LogRecord record)
    {
        _writer.WriteLine(Format(record));
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
            return;

        // The finalizer passes false, which skips the writer.
        if (disposing)
        {
            _writer.Dispose();
        }

        disposed = true;
    }

    private StreamWriter _writer;
    private bool disposed;
}

} // end namespace Telsatix.GameLibrary
