/*
 * Async history access: look up a version by modify time, read or delete a version, or list all
 * versions of a file; the link classes call these after the history check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemAsyncHistoryOperations
    {
        Task<IFileVersionLinkInfo> GetFileVersionInfoAsync(FileLink file, DateTime modifyTime);
        Task<Stream> ReadFileVersionAsync(FileVersionLink file);
        Task DeleteFileVersionAsync(FileVersionLink file);
        Task<IList<IFileVersionLinkInfo>> GetFileVersionsAsync(FileLink file);
    }
}
