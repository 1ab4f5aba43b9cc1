/*
 * Every change to a store goes through these methods. Those that create, write or move return the
 * resulting path's info, which links keep as their Info, and overwrite decides whether an existing
 * file may be replaced.
 */
using System.IO;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemWriteOperations
    {
        IFileLinkInfo WriteFile(FileLink file, Stream stream, bool overwrite);
        IFileLinkInfo MoveFile(FileLink source, FileLink destination, bool overwrite);
        void DeleteFile(FileLink file);

        IFileSystemStructureLinkInfo CreateDirectory(DirectoryLink directory);
        IFileSystemStructureLinkInfo MoveDirectory(DirectoryLink source, DirectoryLink destination);
        void DeleteDirectory(DirectoryLink directory, bool recursive);

        IFileSystemStructureLinkInfo UpdateMetadata(FileSystemStructureLink link, IFileSystemLinkMetadata metadata);
    }
}
