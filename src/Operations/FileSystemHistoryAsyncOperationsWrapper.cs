/*
 * Wraps synchronous version-history operations the same way: each method queues the matching call
 * with Task.Run and returns its task. Exceptions from the wrapped object surface when the task is
 * awaited, not when the method is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    internal class FileSystemHistoryAsyncOperationsWrapper : IFileSystemHistoryAsyncOperations
    {
        private IFileSystemHistoryOperations Proxy { get; }
        public FileSystemHistoryAsyncOperationsWrapper(IFileSystemHistoryOperations operations)
        {
            Proxy = operations ?? throw new ArgumentNullException(nameof(operations));
        }

        /// <summary>
        /// The stream from ReadFileVersion is passed through unchanged; this wrapper never disposes
        /// it, so the caller owns it.
        /// </summary>
        public Task<Stream> ReadFileVersionAsync(FileVersionLink file)
        {
            return Task.Run(() => Proxy.ReadFileVersion(file));
        }
        public Task<IFileVersionLinkInfo> CreateFileVersionAsync(FileVersionLink file, Stream stream)
        {
            return Task.Run(() => Proxy.CreateFileVersion(file, stream));
        }
        public Task DeleteFileVersionAsync(FileVersionLink file)
        {
            return Task.Run(() => Proxy.DeleteFileVersion(file));
        }
        /// <summary>
        /// since is forwarded as is, including null; this wrapper gives it no meaning of its own.
        /// </summary>
        public Task<IList<IFileVersionLinkInfo>> GetFileVersionsAsync(FileLink file, DateTime? since)
        {
            return Task.Run(() => Proxy.GetFileVersions(file, since));
        }
    }
}
