/*
 * Adapts a synchronous IFileSystemOperations to the asynchronous interface. Most methods pass
 * their arguments to the matching synchronous call inside Task.Run, so the work runs on the thread
 * pool and any exception is stored in the returned task. GetLinkInfoAsync is the exception: it
 * runs the lookup on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    internal class FileSystemAsyncOperationsWrapper : IFileSystemAsyncOperations
    {
        /// <summary>
        /// The wrapped synchronous implementation; it is set once in the constructor and is never
        /// null afterwards.
        /// </summary>
        private IFileSystemOperations Proxy { get; }
        public FileSystemAsyncOperationsWrapper(IFileSystemOperations operations)
        {
            Proxy = operations ?? throw new ArgumentNullException(nameof(operations));
        }

        /// <summary>
        /// GetLinkInfo runs before Task.FromResult, so this returns an already-completed task, and
        /// an exception from the lookup is thrown by this call itself rather than carried by the
        /// task.
        /// </summary>
        public Task<IFileSystemStructureLinkInfo> GetLinkInfoAsync(string fullName)
        {
            return Task.FromResult(Proxy.GetLinkInfo(fullName));
        }
        /// <summary>
        /// The caller's stream is used on a pool thread, so it must stay open and untouched until
        /// the returned task completes.
        /// </summary>
        public Task ReadFileAsync(FileLink file, Stream stream)
        {
            return Task.Run(() => Proxy.ReadFile(file, stream));
        }
        public Task<IFileLinkInfo> WriteFileAsync(FileLink file, Stream stream, bool overwrite)
        {
            return Task.Run(() => Proxy.WriteFile(file, stream, overwrite));
        }
        public Task<IFileLinkInfo> MoveFileAsync(FileLink source, FileLink destination, bool overwrite)
        {
            return Task.Run(() => Proxy.MoveFile(source, destination, overwrite));
        }
        public Task DeleteFileAsync(FileLink file)
        {
            return Task.Run(() => Proxy.DeleteFile(file));
        }
        public Task<IFileSystemStructureLinkInfo> CreateDirectoryAsync(DirectoryLink directory)
        {
            return Task.Run(() => Proxy.CreateDirectory(directory));
        }
        public Task<IFileSystemStructureLinkInfo> MoveDirectoryAsync(DirectoryLink source, DirectoryLink destination)
        {
            return Task.Run(() => Proxy.MoveDirectory(source, destination));
        }
        public Task DeleteDirectoryAsync(DirectoryLink directory, bool recursive)
        {
            return Task.Run(() => Proxy.DeleteDirectory(directory, recursive));
        }
        public Task<IList<IFileSystemStructureLinkInfo>> GetLinksAsync(DirectoryLink directory, FileSystem.ListingOptions options)
        {
            return Task.Run(() => Proxy.GetLinks(directory, options));
        }
        public Task<IFileSystemStructureLinkInfo> UpdateMetadataAsync(FileSystemStructureLink link, IFileSystemLinkMetadata metadata)
        {
            return Task.Run(() => Proxy.UpdateMetadata(link, metadata));
        }
    }
}
