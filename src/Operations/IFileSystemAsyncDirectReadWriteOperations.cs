/*
 * The async counterpart of opening a file stream directly, taking the access wanted and whether to
 * replace the file.
 */
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemAsyncDirectReadWriteOperations
    {
        Task<Stream> OpenFileStreamAsync(FileLink file, FileAccess access, bool overwrite);
    }
}
