/*
 * Presents a tree of in-memory VirtualDirectory nodes as one file system rooted at "/". Each
 * node's entries are nested virtual directories or links into other file systems. GetLinkInfoAsync
 * walks a path and returns one of three infos: VirtualDirectoryInfo for a virtual node,
 * RealLinkInfo for an existing link in a mounted file system, or RealNotFoundInfo for a missing
 * path under a mounted directory. Every other operation takes a link carrying one of those infos,
 * maps it back to the real link with the ToReal helpers, and forwards the call to that link or its
 * own FileSystem. Results are wrapped again in RealLinkInfo under the virtual path, so callers
 * keep seeing virtual names while the real link rides along inside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.IO.Operations;
using FenraNix.IO.Virtual;
using FenraNix.Utils;

namespace FenraNix.IO.Systems;

/// <summary>
/// Only CreateRoot constructs it. Every public method expects links whose Info came from this
/// class, and the ToReal helpers throw InvalidOperationException for any other info.
/// </summary>
internal sealed class VirtualFileSystemOperations : IFileSystemWriteOperations,
    IFileSystemReadOperations,
    IFileSystemOperations,
    IFileSystemAsyncWriteOperations,
    IFileSystemAsyncReadOperations,
    IFileSystemDirectReadWriteOperations,
    IFileSystemAsyncDirectReadWriteOperations,
    IFileSystemHistoryOperations,
    IFileSystemAsyncHistoryOperations,
    IFileSystemWatchOperations,
    IFileSystemPermissionsOperations,
    IFileSystemMetadataSupport
{
    /// <summary>
    /// Top of the virtual tree; each path walk in GetLinkInfoAsync starts here.
    /// </summary>
    private VirtualDirectory Root { get; }

    public string Kind => "virtual";
    public string Name => null;

    /// <summary>
    /// Reported as supported, but UpdateMetadata only reaches real links, since ToRealLink throws
    /// for virtual directories and missing paths.
    /// </summary>
    public bool SupportsIsHiddenMetadata => true;
    public bool SupportsIsReadOnlyMetadata => true;
    public bool SupportsLastWriteTimeMetadata => true;


    private VirtualFileSystemOperations(VirtualDirectory root)
    {
        Root = root;
    }

    /// <summary>
    /// Blocks the calling thread on the async walk; there is no separate synchronous walk.
    /// </summary>
    public IFileSystemStructureLinkInfo GetLinkInfo(string fullName)
        => GetLinkInfoAsync(fullName).GetAwaiter().GetResult();
    /// <summary>
    /// Walks fullName one segment at a time from Root, descending through virtual directories until
    /// the path ends or crosses into a mounted link. Returns null when a segment is missing from a
    /// virtual directory or when the path continues past a file.
    /// </summary>
    public async Task<IFileSystemStructureLinkInfo> GetLinkInfoAsync(string fullName)
    {
        // Handled before the walk because PathEnumerator stops at the empty segment of "/" and
        // yields nothing.
        if (fullName == "/")
            return Root.Root.Info;

        var current = Root;

        // paths is its own enumerator (GetEnumerator returns this), so paths.Rest inside the loop
        // reads the position right after the segment just taken.
        var paths = new PathEnumerator(fullName);
        foreach (var part in paths)
        {
            // Resolved on every step, not only at Root, so each directory along the path is ready
            // before Find is called on it.
            await current.ResolveAsync().ConfigureAwait(false);

            // A null result from Find matches no type pattern and falls to default, giving null.
            switch (current.Find(part))
            {
                case VirtualDirectory d:
                    current = d;
                    break;

                case DirectoryLink d:
                    {
                        // Example: for "/mnt/a/b" with "/mnt" mounted as d, Rest is "a/b", and the
                        // whole remainder is handed to the real directory in one call.
                        var relativePath = paths.Rest;
                        if (relativePath != null)
                        {
                            var targetLink = await d.GetExistingLinkAsync(relativePath).ConfigureAwait(false);
                            // A missing target still yields an info object. It keeps d and the
                            // relative path, so a later WriteFile or CreateDirectory can build the
                            // real link through ToRealFile or ToRealDirectory.
                            return targetLink == null ? new RealNotFoundInfo(fullName, d, relativePath) : new RealLinkInfo(fullName, targetLink);
                        }

                        return new RealLinkInfo(fullName, d);
                    }

                case FileLink sl:
                    {
                        // A file can only be the last segment; a path that continues past it
                        // returns null.
                        if (paths.Rest == null)
                            return new RealLinkInfo(fullName, sl);

                        return null;
                    }

                default:
                    return null;
            }
        }

        // The loop ended inside the virtual tree, so the last directory reached is the result. An
        // empty segment also ends the loop, so "/a//b" yields the directory for "a", labelled with
        // the full "/a//b".
        return new VirtualDirectoryInfo(fullName, current);
    }

    /// <summary>
    /// ToRealFile throws InvalidOperationException unless the Info is a RealLinkInfo holding a file
    /// or a RealNotFoundInfo.
    /// </summary>
    public void ReadFile(FileLink file, Stream stream)
        => ToRealFile(file).Read(stream);
    public Task ReadFileAsync(FileLink file, Stream stream)
        => ToRealFile(file).ReadAsync(stream);

    /// <summary>
    /// The returned info pairs the virtual FullName with the real link, so later calls made with it
    /// route straight back to realFile.
    /// </summary>
    public IFileLinkInfo WriteFile(FileLink file, Stream stream, bool overwrite)
    {
        var realFile = ToRealFile(file);
        realFile.Write(stream, overwrite);
        return new RealLinkInfo(file.FullName, realFile);
    }
    public async Task<IFileLinkInfo> WriteFileAsync(FileLink file, Stream stream, bool overwrite)
    {
        var realFile = ToRealFile(file);
        await realFile.WriteAsync(stream, overwrite).ConfigureAwait(false);
        return new RealLinkInfo(file.FullName, realFile);
    }

    public FileAccess GetSupportedDirectAccess(FileLink file)
    {
        var realFile = ToRealFile(file);
        // When the real file system has no direct read/write operations, this yields
        // default(FileAccess), the value 0, which is none of Read, Write or ReadWrite.
        return realFile.FileSystem.DirectReadWriteOperations?.GetSupportedDirectAccess(realFile) ?? default(FileAccess);
    }
    public Stream OpenFileStream(FileLink file, FileAccess access, bool overwrite)
    {
        var realFile = ToRealFile(file);
        // The stream comes from the real file's own FileSystem and is returned as is.
        return realFile.FileSystem.OpenFileStreamInternal(realFile, access, overwrite);
    }
    public Task<Stream> OpenFileStreamAsync(FileLink file, FileAccess access, bool overwrite)
    {
        var realFile = ToRealFile(file);
        return realFile.FileSystem.OpenFileStreamAsyncInternal(realFile, access, overwrite);
    }

    /// <summary>
    /// Both ends must map to real files. The move is done through the source link, and the result
    /// carries the destination's virtual name.
    /// </summary>
    public IFileLinkInfo MoveFile(FileLink source, FileLink destination, bool overwrite)
    {
        var realSource = ToRealFile(source);
        var realDestination = ToRealFile(destination);
        realSource.Move(realDestination, overwrite, null);
        return new RealLinkInfo(destination.FullName, realDestination);
    }
    public async Task<IFileLinkInfo> MoveFileAsync(FileLink source, FileLink destination, bool overwrite)
    {
        var realSource = ToRealFile(source);
        var realDestination = ToRealFile(destination);
        await realSource.MoveAsync(realDestination, overwrite, null).ConfigureAwait(false);
        return new RealLinkInfo(destination.FullName, realDestination);
    }

    public IFileSystemStructureLinkInfo UpdateMetadata(FileSystemStructureLink link, IFileSystemLinkMetadata metadata)
    {
        // Only a RealLinkInfo is accepted here; a virtual directory or a RealNotFoundInfo path
        // throws InvalidOperationException.
        var realLink = ToRealLink(link);
        realLink.UpdateMetadata(metadata);
        return new RealLinkInfo(link.FullName, realLink);
    }
    public async Task<IFileSystemStructureLinkInfo> UpdateMetadataAsync(FileSystemStructureLink link, IFileSystemLinkMetadata metadata)
    {
        var realLink = ToRealLink(link);
        await realLink.UpdateMetadataAsync(metadata).ConfigureAwait(false);
        return new RealLinkInfo(link.FullName, realLink);
    }

    public void DeleteFile(FileLink file)
        => ToRealFile(file).Delete();
    public Task DeleteFileAsync(FileLink file)
        => ToRealFile(file).DeleteAsync();


    /// <summary>
    /// Works only at or below a mounted directory. A pure virtual directory maps to null in
    /// ToRealDirectory and throws, so virtual nodes cannot be created this way.
    /// </summary>
    public IFileSystemStructureLinkInfo CreateDirectory(DirectoryLink directory)
    {
        var realDirectory = ToRealDirectory(directory);
        realDirectory.Create();
        return new RealLinkInfo(directory.FullName, realDirectory);
    }
    public async Task<IFileSystemStructureLinkInfo> CreateDirectoryAsync(DirectoryLink directory)
    {
        var realDirectory = ToRealDirectory(directory);
        await realDirectory.CreateAsync().ConfigureAwait(false);
        return new RealLinkInfo(directory.FullName, realDirectory);
    }

    /// <summary>
    /// Virtual directories list their own entries. Anything else is forwarded to the mounted file
    /// system, and the returned links are renamed under the virtual path.
    /// </summary>
    public IList<IFileSystemStructureLinkInfo> GetLinks(DirectoryLink directory, FileSystem.ListingOptions options)
    {
        var path = directory.FullName;
        var virtualDir = TryToVirtualDirectory(directory);
        if (virtualDir != null)
        {
            // Blocks on the async resolve so that Entries is populated before it is read.
            virtualDir.ResolveAsync().GetAwaiter().GetResult();
            // Lists the immediate entries of the virtual directory, each named by joining its
            // entry name onto path.
            return virtualDir.Entries
                .Select(x => ToLinkInfo(path, x))
                .ToList();
        }
        else
        {
            var realDirectory = ToRealDirectory(directory);
            // Example: virtual path "/mnt" over real "/data" with a child "/data/a.txt" strips the
            // real prefix to "/a.txt" and joins that onto "/mnt" with PathHelper.Combine.
            return realDirectory
                .FileSystem
                .GetLinksCore(realDirectory.FileSystem.ReadOperations.GetLinks(realDirectory, options), realDirectory, options.Recursive)
                .Select(x => ToLinkInfo(path, realDirectory, x))
                .ToList();
        }     
    }
    /// <summary>
    /// Same two branches as GetLinks, but it awaits both the resolve and the real listing instead
    /// of blocking.
    /// </summary>
    public async Task<IList<IFileSystemStructureLinkInfo>> GetLinksAsync(DirectoryLink directory, FileSystem.ListingOptions options)
    {
        var path = directory.FullName;
        var virtualDir = TryToVirtualDirectory(directory);
        if (virtualDir != null)
        {
            await virtualDir.ResolveAsync().ConfigureAwait(false);
            return virtualDir.Entries
                .Select(x => ToLinkInfo(path, x))
                .ToList();
        }
        else
        {
            var realDirectory = ToRealDirectory(directory);
            var result = await realDirectory
                .FileSystem
                .ReadOperationsAsync
                .GetLinksAsync(realDirectory, options)
                .ConfigureAwait(false);

            return realDirectory
                .FileSystem
                .GetLinksCore(result, realDirectory, options.Recursive)
                .Select(x => ToLinkInfo(path, realDirectory, x))
                .ToList();
        }
    }

    public IFileSystemStructureLinkInfo MoveDirectory(DirectoryLink source, DirectoryLink destination)
    {
        var realSource = ToRealDirectory(source);
        var realDestination = ToRealDirectory(destination);
        // Passes false where MoveFile passes its overwrite flag; the caller has no way to ask for
        // overwrite here.
        realSource.Move(realDestination, false, null);
        return new RealLinkInfo(destination.FullName, realDestination);
    }
    public async Task<IFileSystemStructureLinkInfo> MoveDirectoryAsync(DirectoryLink source, DirectoryLink destination)
    {
        var realSource = ToRealDirectory(source);
        var realDestination = ToRealDirectory(destination);
        await realSource.MoveAsync(realDestination, false, null).ConfigureAwait(false);
        return new RealLinkInfo(destination.FullName, realDestination);
    }
    /// <summary>
    /// Like CreateDirectory, this needs a real directory; deleting a virtual node throws
    /// InvalidOperationException.
    /// </summary>
    public void DeleteDirectory(DirectoryLink directory, bool recursive)
        => ToRealDirectory(directory).Delete(recursive);
    public Task DeleteDirectoryAsync(DirectoryLink directory, bool recursive)
        => ToRealDirectory(directory).DeleteAsync(recursive);

    public IFileVersionLinkInfo GetFileVersionInfo(FileLink file, DateTime modifyTime)
    {
        var realFile = ToRealFile(file);
        realFile.FileSystem.CheckFileHistorySupport();
        var versionInfo = realFile.FileSystem.HistoryOperations.GetFileVersionInfo(realFile, modifyTime);
        // A null version from the real file system becomes null here rather than a wrapper.
        return versionInfo != null ? new RealFileVersionInfo(new FileVersionLink(realFile, versionInfo)) : null;
    }
    public async Task<IFileVersionLinkInfo> GetFileVersionInfoAsync(FileLink file, DateTime modifyTime)
    {
        var realFile = ToRealFile(file);
        realFile.FileSystem.CheckFileHistorySupport();
        var versionInfo = await realFile.FileSystem.HistoryOperationsAsync.GetFileVersionInfoAsync(realFile, modifyTime).ConfigureAwait(false);
        return versionInfo != null ? new RealFileVersionInfo(new FileVersionLink(realFile, versionInfo)) : null;
    }
    /// <summary>
    /// ToRealFileVersion accepts only version links whose Info is a RealFileVersionInfo and throws
    /// InvalidOperationException otherwise.
    /// </summary>
    public Stream ReadFileVersion(FileVersionLink file)
        => ToRealFileVersion(file).Read();

    public Task<Stream> ReadFileVersionAsync(FileVersionLink file)
        => ToRealFileVersion(file).ReadAsync();
    public void DeleteFileVersion(FileVersionLink file)
        => ToRealFileVersion(file).Delete();
    public Task DeleteFileVersionAsync(FileVersionLink file)
        => ToRealFileVersion(file).DeleteAsync();

    /// <summary>
    /// Each real version is returned inside a RealFileVersionInfo, the one info type the version
    /// methods here can unwrap.
    /// </summary>
    public IList<IFileVersionLinkInfo> GetFileVersions(FileLink file)
        => ToRealFile(file).GetHistoryVersions()
            .Select(x => (IFileVersionLinkInfo)new RealFileVersionInfo(x))
            .ToList();
    public async Task<IList<IFileVersionLinkInfo>> GetFileVersionsAsync(FileLink file)
        => (await ToRealFile(file).GetHistoryVersionsAsync().ConfigureAwait(false))
            .Select(x => (IFileVersionLinkInfo)new RealFileVersionInfo(x))
            .ToList();

    /// <summary>
    /// The real file's watcher is wrapped so that its events name the virtual link;
    /// localWatcherCreator is not used for files.
    /// </summary>
    public IFileSystemLinkWatcher CreateFileWatcher(FileLink file, Func<IFileSystemLinkWatcher> localWatcherCreator)
    {
        var watcher = ToRealFile(file).CreateWatcher();
        return new ProxyWatcher(file, watcher);
    }
    public IFileSystemLinkWatcher CreateDirectoryWatcher(DirectoryLink directory, bool recursive, Func<IFileSystemLinkWatcher> localWatcherCreator)
    {
        // Virtual directories have no watcher of their own here, so the caller-supplied creator is
        // used instead.
        var virtualDir = TryToVirtualDirectory(directory);
        if (virtualDir != null)
            return localWatcherCreator();

        var watcher = ToRealDirectory(directory).CreateWatcher(recursive);
        return new ProxyWatcher(directory, watcher);
    }

    public bool HasReadAccess(FileSystemStructureLink link)
        => HasAccessCore(link, true);

    public bool HasWriteAccess(FileSystemStructureLink link)
        => HasAccessCore(link, false);
    /// <summary>
    /// Permissions come from the real file system. When it has no PermissionsOperations, the link
    /// counts as both readable and writable.
    /// </summary>
    private static bool HasAccessCore(FileSystemStructureLink link, bool read)
    {
        switch (link)
        {
            case FileLink file:
                {
                    var realFile = ToRealFile(file);
                    var filePermissions = realFile.FileSystem.PermissionsOperations;
                    return filePermissions == null || (read ? filePermissions.HasReadAccess(realFile) : filePermissions.HasWriteAccess(realFile));
                }

            case DirectoryLink directory:
                {
                    // Virtual directories allow both read and write.
                    if (TryToVirtualDirectory(directory) != null)
                        return true;

                    var realDirectory = ToRealDirectory(directory);
                    var directoryPermissions = realDirectory.FileSystem.PermissionsOperations;
                    return directoryPermissions == null || (read ? directoryPermissions.HasReadAccess(realDirectory) : directoryPermissions.HasWriteAccess(realDirectory));
                }

            default:
                // Any other link type is readable but not writable: read true returns true, and
                // read false returns false.
                return read;
        }
    }

    public bool HasReadAccess(FileVersionLink link)
    {
        var realVersion = ToRealFileVersion(link);
        // Access to versions is decided by the real file system's HistoryOperations, not by its
        // PermissionsOperations.
        return realVersion.FileSystem.HistoryOperations.HasReadAccess(realVersion);
    }
    public bool HasWriteAccess(FileVersionLink link)
    {
        var realVersion = ToRealFileVersion(link);
        return realVersion.FileSystem.HistoryOperations.HasWriteAccess(realVersion);
    }

    /// <summary>
    /// A real link becomes RealLinkInfo. Anything else is cast to VirtualDirectory, which throws
    /// InvalidCastException for other values.
    /// </summary>
    private static IFileSystemStructureLinkInfo ToLinkInfo(string directory, VirtualDirectoryEntry entry)
    {
        switch (entry.Value)
        {
            case FileSystemStructureLink sl:
                return new RealLinkInfo(PathHelper.Combine(directory, entry.Name, '/'), sl);

            default:
                return new VirtualDirectoryInfo(PathHelper.Combine(directory, entry.Name, '/'), (VirtualDirectory)entry.Value);
        }
    }
    /// <summary>
    /// Takes sl.FullName to start with realDirectory.FullName; the text after that prefix is
    /// appended to the virtual directory path.
    /// </summary>
    private static IFileSystemStructureLinkInfo ToLinkInfo(string directory, DirectoryLink realDirectory, FileSystemStructureLink sl)
        => new RealLinkInfo(PathHelper.Combine(directory, sl.FullName.Substring(realDirectory.FullName.Length), '/'), sl);


    private static FileSystemStructureLink ToRealLink(FileSystemStructureLink link)
    {
        return (link.Info switch
        {
            RealLinkInfo x => x.Link,
            _ => throw new InvalidOperationException()
        });
    }
    /// <summary>
    /// Example: "/mnt/new.txt", with "/mnt" mounted as d and no such file, gives
    /// RealNotFoundInfo(d, "new.txt"), and this returns d.GetFile("new.txt"). A RealLinkInfo
    /// holding a directory, or a VirtualDirectoryInfo, ends as null and throws.
    /// </summary>
    private static FileLink ToRealFile(FileLink file)
    {
        return (file.Info switch
        {
            RealLinkInfo x => x.Link as FileLink,
            RealNotFoundInfo x => x.Directory.GetFile(x.DirectoryRelativePath),
            _ => null
        }) ?? throw new InvalidOperationException();
    }
    /// <summary>
    /// Same mapping as ToRealFile, but for directories; a missing path under a RealNotFoundInfo is
    /// built with GetDirectory.
    /// </summary>
    private static DirectoryLink ToRealDirectory(DirectoryLink directory)
    {
        return (directory.Info switch
        {
            RealLinkInfo x => x.Link as DirectoryLink,
            RealNotFoundInfo x => x.Directory.GetDirectory(x.DirectoryRelativePath),
            _ => null
        }) ?? throw new InvalidOperationException();
    }
    private static FileVersionLink ToRealFileVersion(FileVersionLink file)
    {
        return (file.Info switch
        {
            RealFileVersionInfo x => x.Version,
            _ => throw new InvalidOperationException()
        });
    }


    /// <summary>
    /// Null means the link is not a virtual node, because its Info is a real, not-found or other
    /// info type.
    /// </summary>
    private static VirtualDirectory TryToVirtualDirectory(DirectoryLink directory)
        => (directory.Info as VirtualDirectoryInfo)?.Directory;


    /// <summary>
    /// The only way to build this class, as the constructor is private. The returned root link
    /// carries VirtualDirectoryInfo for "/", so path lookups start from directory.
    /// </summary>
    public static DirectoryLink CreateRoot(VirtualDirectory directory)
    {
        return new DirectoryLink(new FileSystem(new VirtualFileSystemOperations(directory)), new VirtualDirectoryInfo("/", directory));
    }


    /// <summary>
    /// Info for a node inside the virtual tree. Exists and IsDirectory are fixed at true, and times
    /// and flags are read from the node on each access.
    /// </summary>
    private sealed class VirtualDirectoryInfo : IFileSystemStructureLinkInfo
    {
        public VirtualDirectory Directory { get; }
        public string FullName { get; }
        public bool Exists => true;
        public bool? IsDirectory => true;
        public DateTime? CreationTime => Directory.CreateTime;
        public DateTime? LastWriteTime => Directory.ModifyTime;
        public bool IsHidden => Directory.IsHidden;
        public bool IsReadOnly => Directory.IsReadOnly;


        public VirtualDirectoryInfo(string fullName, VirtualDirectory directory)
        {
            FullName = fullName;
            Directory = directory;
        }
    }
    /// <summary>
    /// Info for a real link shown under a virtual FullName, while the link's own FullName stays the
    /// real one. ContentPath, Hash and Length cast Link to FileLink, so reading them on a directory
    /// link throws InvalidCastException.
    /// </summary>
    internal sealed class RealLinkInfo : IFileLinkInfo
    {
        public FileSystemStructureLink Link { get; }
        public string FullName { get; }
        public bool Exists => Link.Exists;
        public bool? IsDirectory => Link.Type == FileSystemLinkType.Directory;
        public DateTime? CreationTime => Link.CreationTime;
        public DateTime? LastWriteTime => Link.ModifyTime;
        public bool IsHidden => Link.IsHidden;
        public bool IsReadOnly => Link.IsReadOnly;
        public string ContentPath => ((FileLink)Link).ContentPath;
        public FileHash Hash => ((FileLink)Link).Hash;
        public long Length => ((FileLink)Link).Length;


        public RealLinkInfo(string fullName, FileSystemStructureLink link)
        {
            FullName = fullName;
            Link = link;
        }
    }
    /// <summary>
    /// Info for a missing path below a mounted directory. IsDirectory is null because nothing here
    /// tells whether a file or a directory will be created there.
    /// </summary>
    private sealed class RealNotFoundInfo : IFileLinkInfo
    {
        public DirectoryLink Directory { get; }
        public string DirectoryRelativePath { get; }

        public string FullName { get; }
        public bool Exists => false;
        public bool? IsDirectory => default;
        public DateTime? CreationTime => default;
        public DateTime? LastWriteTime => default;
        public bool IsHidden => false;
        public bool IsReadOnly => false;
        public string ContentPath => null;
        public FileHash Hash => FileHash.Empty;
        public long Length => 0;

        public RealNotFoundInfo(string fullName, DirectoryLink directory, string directoryRelativePath)
        {
            FullName = fullName;
            Directory = directory;
            DirectoryRelativePath = directoryRelativePath;
        }
    }

    /// <summary>
    /// Forwards every property to the wrapped version on each access.
    /// </summary>
    private sealed class RealFileVersionInfo : IFileVersionLinkInfo
    {
        public FileVersionLink Version { get; }
        public bool Exists => Version.Exists;
        public DateTime CreationTime => Version.CreationTime;
        public DateTime ModifyTime => Version.ModifyTime;
        public string ContentPath => Version.ContentPath;
        public FileHash Hash => Version.Hash;
        public long Length => Version.Length;


        public RealFileVersionInfo(FileVersionLink version)
        {
            Version = version;
        }
    }
    /// <summary>
    /// Splits a "/"-separated path into segments. The first character is always skipped, so the
    /// path must start with "/".
    /// </summary>
    private sealed class PathEnumerator
    {
        private readonly string _fullName;
        private int _start;
        private int _end;

        public string Current => _fullName.Substring(_start, _end - _start);

        /// <summary>
        /// The text after the current segment, without its leading "/", or null once the last
        /// segment is current. Example: in "/a/b" with "a" current, Rest is "b"; with "b" current
        /// it is null. A trailing slash, as in "/a/", leaves Rest as an empty string rather than
        /// null.
        /// </summary>
        public string Rest => _end >= _fullName.Length ? null : _fullName.Substring(_end + 1);


        public PathEnumerator(string fullName)
        {
            _fullName = fullName;
        }


        /// <summary>
        /// Returns false at the end of the string and also at an empty segment, so "/", "//" and
        /// "/a//b" stop early. Example for "/a/b": the first call sets _start 1 and _end 2 (segment
        /// "a"), the second sets _start 3 and _end 4 (segment "b"), and the third returns false.
        /// </summary>
        public bool MoveNext()
        {
            if (_end >= _fullName.Length)
                return false;

            _start = _end + 1;
            _end = _fullName.IndexOf('/', _start);
            if (_end < 0)
                _end = _fullName.Length;

            return _end > _start;
        }

        /// <summary>
        /// Returning this lets foreach use the class directly by pattern and keeps the loop and the
        /// caller's reference at the same position.
        /// </summary>
        public PathEnumerator GetEnumerator()
            => this;
    }
    /// <summary>
    /// Re-raises a real watcher's events with this proxy as sender and Link, the virtual link, in
    /// place of the real one.
    /// </summary>
    internal class ProxyWatcher : IFileSystemLinkWatcher
    {
        private readonly IFileSystemLinkWatcher _watcher;

        public event EventHandler<FileSystemLinkChangeEventArgs> Created;
        public event EventHandler<FileSystemLinkChangeEventArgs> Changed;
        public event EventHandler<FileSystemLinkChangeEventArgs> Deleted;
        public event EventHandler<FileSystemLinkMoveEventArgs> Moved;

        public IFileSystemLink Link { get; }

        /// <summary>
        /// Subscribes at construction, so events are forwarded from the moment the proxy exists.
        /// </summary>
        public ProxyWatcher(IFileSystemLink link, IFileSystemLinkWatcher watcher)
        {
            Link = link;
            _watcher = watcher;
            _watcher.Created += OnCreated;
            _watcher.Changed += OnChanged;
            _watcher.Deleted += OnDeleted;
            _watcher.Moved += OnMoved;
        }

        private void OnCreated(object sender, FileSystemLinkChangeEventArgs e)
        {
            Created?.Invoke(this, new FileSystemLinkChangeEventArgs(Link, e.EventType));
        }
        private void OnChanged(object sender, FileSystemLinkChangeEventArgs e)
        {
            Changed?.Invoke(this, new FileSystemLinkChangeEventArgs(Link, e.EventType));
        }
        private void OnDeleted(object sender, FileSystemLinkChangeEventArgs e)
        {
            Deleted?.Invoke(this, new FileSystemLinkChangeEventArgs(Link, e.EventType));
        }
        private void OnMoved(object sender, FileSystemLinkMoveEventArgs e)
        {
            // Only the source is replaced; Destination is passed on as the inner watcher reported
            // it.
            Moved?.Invoke(this, new FileSystemLinkMoveEventArgs(Link, e.Destination));
        }
        public void Dispose()
        {
            // The proxy owns the wrapped watcher, so disposing the proxy disposes it too.
            _watcher.Dispose();
        }
    }
}
