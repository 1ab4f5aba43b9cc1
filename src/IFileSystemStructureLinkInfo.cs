using System;

namespace FenraNix.IO;

/// <summary>
/// What a store knows of one path. A missing path gives an info with Exists false, and IsDirectory
/// is null where the store cannot tell.
/// </summary>
public interface IFileSystemStructureLinkInfo
{
    string FullName { get; }
    bool Exists { get; }
    bool? IsDirectory { get; }
    DateTime? CreationTime { get; }
    DateTime? LastWriteTime { get; }
    bool IsHidden { get; }
    bool IsReadOnly { get; }
}
