/*
 * Opens the file at path with the given mode, write-only, and logs into it through StreamHandler.
 */
using System.Text;
using System.IO;

namespace Telsatix.GameLibrary
{
public class FileHandler : StreamHandler
{
    public FileHandler(string path, FileMode fileMode, Encoding encoding)
        : base(new FileStream(path, fileMode, FileAccess.Write), encoding)
    {
    }
}

} // end namespace Telsatix.GameLibrary
