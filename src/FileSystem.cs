using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.IO.Operations;

namespace FenraNix.IO;

/// <summary>
/// One file system: its work is done by the operations object (the store) it is built on, and each
/// set of operations the store lacks is null here, except the async reads and writes, which a
/// FileSystemAsyncOperationsWrapper adapts from the sync ones.
/// </summary>
public sealed class FileSystem
{
    private readonly IFileSystemAsyncDirectReadWriteOperations _directReadWriteOperationsAsync;

    public string Kind => ReadOperations.Kind;
    public string Name => ReadOperations.Name;

    public IFileSystemReadOperations ReadOperations { get; }
    public IFileSystemWriteOperations WriteOperations { get; }
    public IFileSystemAsyncReadOperations ReadOperationsAsync { get; }
    public IFileSystemAsyncWriteOperations WriteOperationsAsync { get; }
    public IFileSystemDirectReadWriteOperations DirectReadWriteOperations { get; }
    public IFileSystemHistoryOperations HistoryOperations { get; }
    public IFileSystemAsyncHistoryOperations HistoryOperationsAsync { get; }
    public IFileSystemWatchOperations WatchOperations { get; }
    public IFileSystemPermissionsOperations PermissionsOperations { get; }
    public IFileSystemMetadataSupport MetadataSupport { get; }

    /// <summary>
    /// Raised by the links' own changing calls; LocalWatcher listens to these.
    /// </summary>
    internal event EventHandler<FileSystemLinkChangeEventArgs> LinkChanged;
    internal event EventHandler<FileSystemLinkMoveEventArgs> LinkMoved;


    public FileSystem(IFileSystemOperations operations)
    {
        ReadOperations = operations ?? throw new ArgumentNullException(nameof(operations));
        WriteOperations = operations;
        var wrapper = new FileSystemAsyncOperationsWrapper(operations);
        ReadOperationsAsync = operations as IFileSystemAsyncReadOperations ?? wrapper;
        WriteOperationsAsync = operations as IFileSystemAsyncWriteOperations ?? wrapper;
        DirectReadWriteOperations = operations as IFileSystemDirectReadWriteOperations;
        _directReadWriteOperationsAsync = operations as IFileSystemAsyncDirectReadWriteOperations;
        HistoryOperations = operations as IFileSystemHistoryOperations;
        HistoryOperationsAsync = operations as IFileSystemAsyncHistoryOperations;
        WatchOperations = operations as IFileSystemWatchOperations;
        PermissionsOperations = operations as IFileSystemPermissionsOperations;
        MetadataSupport = operations as IFileSystemMetadataSupport;
    }


    internal void CheckFileHistorySupport()
    {
        if (HistoryOperations == null)
            throw new NotSupportedException($"The {Kind} file system keeps no file history.");
    }

    internal Stream OpenFileStreamInternal(FileLink file, FileAccess access, bool overwrite)
    {
        if (DirectReadWriteOperations == null)
            throw new NotSupportedException($"The {Kind} file system opens no file streams.");

        return DirectReadWriteOperations.OpenFileStream(file, access, overwrite);
    }
    internal Task<Stream> OpenFileStreamAsyncInternal(FileLink file, FileAccess access, bool overwrite)
    {
        if (_directReadWriteOperationsAsync != null)
            return _directReadWriteOperationsAsync.OpenFileStreamAsync(file, access, overwrite);

        return Task.Run(() => OpenFileStreamInternal(file, access, overwrite));
    }

    /// <summary>
    /// Turns the infos that the store listed under the directory into links of this file system.
    /// </summary>
    internal IEnumerable<FileSystemStructureLink> GetLinksCore(IList<IFileSystemStructureLinkInfo> infos, DirectoryLink directory, bool recursive)
        => infos.Select(CreateLink);

    internal FileSystemStructureLink CreateLink(IFileSystemStructureLinkInfo info)
        => info.IsDirectory == true ? new DirectoryLink(this, info) : new FileLink(this, info);

    internal void OnLinkChanged(IFileSystemLink link, WatcherChangeTypes eventType)
        => LinkChanged?.Invoke(this, new FileSystemLinkChangeEventArgs(link, eventType));
    internal void OnLinkMoved(IFileSystemLink link, IFileSystemLink destination)
        => LinkMoved?.Invoke(this, new FileSystemLinkMoveEventArgs(link, destination));


    public sealed class ListingOptions
    {
        /// <summary>
        /// Lists everything below the directory instead of its direct children.
        /// </summary>
        public bool Recursive { get; set; }
    }
}
