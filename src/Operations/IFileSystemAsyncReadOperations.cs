/*
 * Async reads: the info for a path, a file's content copied into the caller's stream, and a
 * directory listing shaped by ListingOptions.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemAsyncReadOperations
    {
        Task<IFileSystemStructureLinkInfo> GetLinkInfoAsync(string fullName);
        Task ReadFileAsync(FileLink file, Stream stream);
        Task<IList<IFileSystemStructureLinkInfo>> GetLinksAsync(DirectoryLink directory, FileSystem.ListingOptions options);
    }
}
