/*
 * Synchronous history access plus access checks on single versions; the memory store keeps
 * versions newest first and matches them by modify time.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemHistoryOperations
    {
        IFileVersionLinkInfo GetFileVersionInfo(FileLink file, DateTime modifyTime);
        Stream ReadFileVersion(FileVersionLink file);
        void DeleteFileVersion(FileVersionLink file);
        IList<IFileVersionLinkInfo> GetFileVersions(FileLink file);

        bool HasReadAccess(FileVersionLink link);
        bool HasWriteAccess(FileVersionLink link);
    }
}
