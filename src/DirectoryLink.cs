/*
 * Represents a directory path in one file system, used to address children and to create, move,
 * delete and watch the directory. Child links are just paths built with '/' as the separator, and
 * nothing is looked up until an operation runs. Each change goes to the file system's write
 * operations and stores the returned info on the link, or null once nothing is left at the path.
 * The change is then announced through OnLinkChanged or OnLinkMoved. A move to another file system
 * is built from a create, one move per child and a delete.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FenraNix.Utils;

namespace FenraNix.IO;

public class DirectoryLink : FileSystemStructureLink
{
    public override FileSystemLinkType Type => FileSystemLinkType.Directory;


    internal DirectoryLink(FileSystem fileSystem, string fullName)
        : base(fileSystem, fullName)
    {
    }
    public DirectoryLink(FileSystem fileSystem, IFileSystemStructureLinkInfo info)
        : base(fileSystem, info)
    {
    }


    /// <summary>
    /// Only builds a link below this directory and does not check that anything exists there.
    /// </summary>
    public FileLink GetFile(string relativePath)
        => new FileLink(FileSystem, PathHelper.Combine(FullName, relativePath, '/'));
    public DirectoryLink GetDirectory(string relativePath)
        => new DirectoryLink(FileSystem, PathHelper.Combine(FullName, relativePath, '/'));

    /// <summary>
    /// The file or directory at the relative path, or null when nothing exists there.
    /// </summary>
    public async Task<FileSystemStructureLink> GetExistingLinkAsync(string relativePath)
    {
        // The info is fetched fresh on every call and is not kept on this link.
        var info = await FileSystem.ReadOperationsAsync.GetLinkInfoAsync(PathHelper.Combine(FullName, relativePath, '/')).ConfigureAwait(false);
        return info != null && info.Exists ? FileSystem.CreateLink(info) : null;
    }

    public void Create()
    {
        // Info is set before the event so that handlers see the created state.
        Info = FileSystem.WriteOperations.CreateDirectory(this);
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Created);
    }
    public async Task CreateAsync()
    {
        Info = await FileSystem.WriteOperationsAsync.CreateDirectoryAsync(this).ConfigureAwait(false);
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Created);
    }

    /// <summary>
    /// Within one file system the store moves the directory. To another file system the
    /// destination is created, each child moved into it with overwrite and progress passed on,
    /// and the emptied source deleted.
    /// </summary>
    public void Move(DirectoryLink destination, bool overwrite, IProgress<long> progress)
    {
        // A destination in any other file system takes the copy path below.
        if (destination.FileSystem != FileSystem)
        {
            // The destination is created first so the children have a parent, and overwrite
            // applies only to the children, not to this directory.
            destination.Create();
            // The listing is not recursive because each child directory recurses through its own
            // Move, which lists its own children.
            var children = FileSystem.ReadOperations.GetLinks(this, new FileSystem.ListingOptions());
            foreach (var child in FileSystem.GetLinksCore(children, this, false))
            {
                if (child is DirectoryLink directory)
                    directory.Move(destination.GetDirectory(child.Name), overwrite, progress);
                else
                    ((FileLink)child).Move(destination.GetFile(child.Name), overwrite, progress);
            }
            // By now the source is empty, so a non-recursive delete is enough. If a child move
            // throws, the children moved earlier stay moved and the source remains.
            Delete(false);
            return;
        }

        // The store returns the destination's new info, and the source drops its info because
        // nothing is left at its path.
        destination.Info = FileSystem.WriteOperations.MoveDirectory(this, destination);
        Info = null;
        FileSystem.OnLinkMoved(this, destination);
    }
    public async Task MoveAsync(DirectoryLink destination, bool overwrite, IProgress<long> progress)
    {
        if (destination.FileSystem != FileSystem)
        {
            await destination.CreateAsync().ConfigureAwait(false);
            var children = await FileSystem.ReadOperationsAsync.GetLinksAsync(this, new FileSystem.ListingOptions()).ConfigureAwait(false);
            foreach (var child in FileSystem.GetLinksCore(children, this, false))
            {
                if (child is DirectoryLink directory)
                    await directory.MoveAsync(destination.GetDirectory(child.Name), overwrite, progress).ConfigureAwait(false);
                else
                    await ((FileLink)child).MoveAsync(destination.GetFile(child.Name), overwrite, progress).ConfigureAwait(false);
            }
            await DeleteAsync(false).ConfigureAwait(false);
            return;
        }

        destination.Info = await FileSystem.WriteOperationsAsync.MoveDirectoryAsync(this, destination).ConfigureAwait(false);
        Info = null;
        FileSystem.OnLinkMoved(this, destination);
    }

    public void Delete(bool recursive)
    {
        // With recursive false, a store may refuse a non-empty directory, as the memory store
        // does.
        FileSystem.WriteOperations.DeleteDirectory(this, recursive);
        Info = null;
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Deleted);
    }
    public async Task DeleteAsync(bool recursive)
    {
        await FileSystem.WriteOperationsAsync.DeleteDirectoryAsync(this, recursive).ConfigureAwait(false);
        Info = null;
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Deleted);
    }

    /// <summary>
    /// Watches the children of this directory, or everything below it when recursive.
    /// </summary>
    public IFileSystemLinkWatcher CreateWatcher(bool recursive)
    {
        // The fallback is passed as a factory so that a store with watch operations can build a
        // LocalWatcher itself. A store without watch operations, or one that returns null, gets a
        // LocalWatcher here.
        Func<IFileSystemLinkWatcher> localWatcherCreator = () => new LocalWatcher(this, recursive);
        return FileSystem.WatchOperations?.CreateDirectoryWatcher(this, recursive, localWatcherCreator) ?? localWatcherCreator();
    }
}
