/*
 * Subscribes to its file system's LinkChanged and LinkMoved events in the constructor, filters
 * each event by path, and re-raises it on its own events. Dispose must be called to unsubscribe;
 * until then the file system keeps the watcher alive and it keeps filtering. Matching compares
 * full-name text only, so every link must spell its paths the same way.
 */
using System;
using System.IO;

namespace FenraNix.IO;

/// <summary>
/// Watches what goes through its file system's own links: for a file, that path; for a directory,
/// its children, or everything below it when recursive. Changes made to the store by other means
/// are not seen.
/// </summary>
internal sealed class LocalWatcher : IFileSystemLinkWatcher
{
    private readonly FileSystem _fileSystem;
    private readonly bool _recursive;

    public event EventHandler<FileSystemLinkChangeEventArgs> Created;
    public event EventHandler<FileSystemLinkChangeEventArgs> Changed;
    public event EventHandler<FileSystemLinkChangeEventArgs> Deleted;
    public event EventHandler<FileSystemLinkMoveEventArgs> Moved;

    public IFileSystemLink Link { get; }


    public LocalWatcher(FileSystemStructureLink link, bool recursive)
    {
        Link = link;
        _recursive = recursive;
        _fileSystem = link.FileSystem;
        _fileSystem.LinkChanged += OnLinkChanged;
        _fileSystem.LinkMoved += OnLinkMoved;
    }


    /// <summary>
    /// For a directory, the path must lie strictly below it. When watching /docs, "/docs/a"
    /// matches, "/docs" and "/docsx/a" do not, and "/docs/a/b" matches only when recursive.
    /// Trimming before adding one '/' makes "/" give the prefix "/".
    /// </summary>
    private bool Watches(IFileSystemLink link)
    {
        if (Link is FileLink)
            return link.FullName == Link.FullName;

        var prefix = Link.FullName.TrimEnd('/') + "/";
        return link.FullName.Length > prefix.Length
            && link.FullName.StartsWith(prefix, StringComparison.Ordinal)
            && (_recursive || link.FullName.IndexOf('/', prefix.Length) < 0);
    }

    private void OnLinkChanged(object sender, FileSystemLinkChangeEventArgs e)
    {
        if (!Watches(e.Link))
            return;

        // Any change type other than Created or Deleted goes to Changed.
        switch (e.EventType)
        {
            case WatcherChangeTypes.Created:
                Created?.Invoke(this, e);
                break;
            case WatcherChangeTypes.Deleted:
                Deleted?.Invoke(this, e);
                break;
            default:
                Changed?.Invoke(this, e);
                break;
        }
    }
    private void OnLinkMoved(object sender, FileSystemLinkMoveEventArgs e)
    {
        // A move is reported when either end lies in the watched area, so moving into it and
        // moving out of it both raise Moved.
        if (Watches(e.Link) || Watches(e.Destination))
            Moved?.Invoke(this, e);
    }

    public void Dispose()
    {
        _fileSystem.LinkChanged -= OnLinkChanged;
        _fileSystem.LinkMoved -= OnLinkMoved;
    }
}
