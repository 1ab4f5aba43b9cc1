/*
 * Holds metadata to apply, where a null property leaves that value unchanged in UpdateMetadata.
 */
using System;

namespace FenraNix.IO;

public sealed class FileSystemLinkMetadata : IFileSystemLinkMetadata
{
    public bool? IsHidden { get; set; }
    public bool? IsReadOnly { get; set; }
    public DateTime? LastWriteTime { get; set; }
}
