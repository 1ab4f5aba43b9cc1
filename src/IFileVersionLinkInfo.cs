/*
 * Describes one kept version as a store reports it; FileVersionLink reads its properties straight
 * from here.
 */
using System;

namespace FenraNix.IO;

public interface IFileVersionLinkInfo
{
    bool Exists { get; }
    DateTime CreationTime { get; }
    DateTime ModifyTime { get; }
    string ContentPath { get; }
    FileHash Hash { get; }
    long Length { get; }
}
