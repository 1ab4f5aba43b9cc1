/*
 * Stores that watch changes themselves implement this. Each method also receives the local watcher
 * factory, and returning null makes the link use a LocalWatcher.
 */
using System;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemWatchOperations
    {
        IFileSystemLinkWatcher CreateFileWatcher(FileLink file, Func<IFileSystemLinkWatcher> localWatcherCreator);
        IFileSystemLinkWatcher CreateDirectoryWatcher(DirectoryLink directory, bool recursive, Func<IFileSystemLinkWatcher> localWatcherCreator);
    }
}
