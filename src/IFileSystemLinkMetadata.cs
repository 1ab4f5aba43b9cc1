using System;

namespace FenraNix.IO;

/// <summary>
/// A change of metadata: a null value leaves that value as it is.
/// </summary>
public interface IFileSystemLinkMetadata
{
    bool? IsHidden { get; }
    bool? IsReadOnly { get; }
    DateTime? LastWriteTime { get; }
}
