/*
 * Declares task-based operations on a file's stored versions: read one as a stream, create one
 * from a stream, delete one, and list a file's versions with an optional since time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemHistoryAsyncOperations
    {
        Task<Stream> ReadFileVersionAsync(FileVersionLink file);
        Task<IFileVersionLinkInfo> CreateFileVersionAsync(FileVersionLink file, Stream stream);
        Task DeleteFileVersionAsync(FileVersionLink file);

        Task<IList<IFileVersionLinkInfo>> GetFileVersionsAsync(FileLink file, DateTime? since);
    }
}
