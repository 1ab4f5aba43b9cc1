/*
 * Names both the old and the new link of a move, so a watcher can match either path.
 */
using System;

namespace FenraNix.IO;

public class FileSystemLinkMoveEventArgs : EventArgs
{
    public IFileSystemLink Link { get; }
    public IFileSystemLink Destination { get; }


    public FileSystemLinkMoveEventArgs(IFileSystemLink link, IFileSystemLink destination)
    {
        Link = link;
        Destination = destination;
    }
}
