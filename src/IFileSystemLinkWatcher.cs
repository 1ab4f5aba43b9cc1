/*
 * Watches one link and raises one event per kind of change; disposing it stops the reports, as
 * LocalWatcher shows by unsubscribing.
 */
using System;

namespace FenraNix.IO;

public interface IFileSystemLinkWatcher : IDisposable
{
    IFileSystemLink Link { get; }

    event EventHandler<FileSystemLinkChangeEventArgs> Created;
    event EventHandler<FileSystemLinkChangeEventArgs> Changed;
    event EventHandler<FileSystemLinkChangeEventArgs> Deleted;
    event EventHandler<FileSystemLinkMoveEventArgs> Moved;
}
