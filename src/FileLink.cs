/*
 * Represents a file path in one file system, used to read, write, move and delete its content and
 * to reach its kept versions and a watcher. Each change goes to the write operations, keeps the
 * returned info on the link, and is announced afterwards through OnLinkChanged or OnLinkMoved.
 * Hash, Length and ContentPath read that cached info, so they reflect the last operation made
 * through this link object rather than a fresh look at the store. Without file info they give the
 * empty hash, zero and null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FenraNix.IO;

public class FileLink : FileSystemStructureLink
{
    /// <summary>
    /// This is null when Info is missing or is not file info, and the properties below turn that
    /// into defaults.
    /// </summary>
    private IFileLinkInfo FileInfo => Info as IFileLinkInfo;

    public override FileSystemLinkType Type => FileSystemLinkType.File;
    public string ContentPath => FileInfo?.ContentPath;
    public FileHash Hash => FileInfo?.Hash ?? FileHash.Empty;
    public long Length => FileInfo?.Length ?? 0;


    internal FileLink(FileSystem fileSystem, string fullName)
        : base(fileSystem, fullName)
    {
    }
    internal FileLink(FileSystem fileSystem, IFileSystemStructureLinkInfo info)
        : base(fileSystem, info)
    {
    }


    public void Read(Stream stream)
        => FileSystem.ReadOperations.ReadFile(this, stream);
    public Task ReadAsync(Stream stream)
        => FileSystem.ReadOperationsAsync.ReadFileAsync(this, stream);

    public void Write(Stream stream, bool overwrite)
    {
        // The event type is decided before the write replaces Info: a first write reports Created,
        // and a later overwrite reports Changed.
        var eventType = Exists ? WatcherChangeTypes.Changed : WatcherChangeTypes.Created;
        Info = FileSystem.WriteOperations.WriteFile(this, stream, overwrite);
        FileSystem.OnLinkChanged(this, eventType);
    }
    public async Task WriteAsync(Stream stream, bool overwrite)
    {
        var eventType = Exists ? WatcherChangeTypes.Changed : WatcherChangeTypes.Created;
        Info = await FileSystem.WriteOperationsAsync.WriteFileAsync(this, stream, overwrite).ConfigureAwait(false);
        FileSystem.OnLinkChanged(this, eventType);
    }

    /// <summary>
    /// Within one file system the store moves the file. To another file system the content is
    /// copied into the destination and the source deleted; progress, when given, gets the bytes
    /// copied.
    /// </summary>
    public void Move(FileLink destination, bool overwrite, IProgress<long> progress)
    {
        if (destination.FileSystem != FileSystem)
        {
            // The whole content is buffered in memory, and progress gets a single report with the
            // total, for example 11 for "first draft".
            using (var content = new MemoryStream())
            {
                Read(content);
                // The stream is rewound, or the destination would start reading at the stream's
                // end.
                content.Position = 0;
                destination.Write(content, overwrite);
                progress?.Report(content.Length);
            }
            // The source is deleted only after the write has succeeded, so a failed write leaves
            // the source in place.
            Delete();
            return;
        }

        // The store moves the file, the destination link takes the new info, and this link is left
        // without info.
        destination.Info = FileSystem.WriteOperations.MoveFile(this, destination, overwrite);
        Info = null;
        FileSystem.OnLinkMoved(this, destination);
    }
    public async Task MoveAsync(FileLink destination, bool overwrite, IProgress<long> progress)
    {
        if (destination.FileSystem != FileSystem)
        {
            using (var content = new MemoryStream())
            {
                await ReadAsync(content).ConfigureAwait(false);
                content.Position = 0;
                await destination.WriteAsync(content, overwrite).ConfigureAwait(false);
                progress?.Report(content.Length);
            }
            await DeleteAsync().ConfigureAwait(false);
            return;
        }

        destination.Info = await FileSystem.WriteOperationsAsync.MoveFileAsync(this, destination, overwrite).ConfigureAwait(false);
        Info = null;
        FileSystem.OnLinkMoved(this, destination);
    }

    public void Delete()
    {
        FileSystem.WriteOperations.DeleteFile(this);
        Info = null;
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Deleted);
    }
    public async Task DeleteAsync()
    {
        await FileSystem.WriteOperationsAsync.DeleteFileAsync(this).ConfigureAwait(false);
        Info = null;
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Deleted);
    }

    public IEnumerable<FileVersionLink> GetHistoryVersions()
    {
        FileSystem.CheckFileHistorySupport();
        // ToList builds every version link now, so enumerating the result again does not rebuild
        // them.
        return FileSystem.HistoryOperations.GetFileVersions(this)
            .Select(x => new FileVersionLink(this, x))
            .ToList();
    }
    public async Task<IEnumerable<FileVersionLink>> GetHistoryVersionsAsync()
    {
        FileSystem.CheckFileHistorySupport();
        return (await FileSystem.HistoryOperationsAsync.GetFileVersionsAsync(this).ConfigureAwait(false))
            .Select(x => new FileVersionLink(this, x))
            .ToList();
    }

    /// <summary>
    /// The store's own watcher where it has watch operations, else a LocalWatcher that sees the
    /// changes made through this file system's links.
    /// </summary>
    public IFileSystemLinkWatcher CreateWatcher()
    {
        // A file watcher is never recursive and matches only this exact path.
        Func<IFileSystemLinkWatcher> localWatcherCreator = () => new LocalWatcher(this, false);
        return FileSystem.WatchOperations?.CreateFileWatcher(this, localWatcherCreator) ?? localWatcherCreator();
    }
}
