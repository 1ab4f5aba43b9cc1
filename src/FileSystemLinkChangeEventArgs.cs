/*
 * Carries the link that changed and the System.IO change type; LocalWatcher routes the event by
 * that type.
 */
using System;
using System.IO;

namespace FenraNix.IO;

public class FileSystemLinkChangeEventArgs : EventArgs
{
    public IFileSystemLink Link { get; }
    public WatcherChangeTypes EventType { get; }


    public FileSystemLinkChangeEventArgs(IFileSystemLink link, WatcherChangeTypes eventType)
    {
        Link = link;
        EventType = eventType;
    }
}
