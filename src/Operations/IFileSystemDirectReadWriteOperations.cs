/*
 * Lets a store say which access it grants for streaming a file directly, and then open such a
 * stream.
 */
using System.IO;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemDirectReadWriteOperations
    {
        FileAccess GetSupportedDirectAccess(FileLink file);
        Stream OpenFileStream(FileLink file, FileAccess access, bool overwrite);
    }
}
