/*
 * Asynchronous changing calls of a store; FileSystem uses the store's own implementation when it
 * has one, and otherwise a wrapper over the sync write operations.
 */
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemAsyncWriteOperations
    {
        Task<IFileLinkInfo> WriteFileAsync(FileLink file, Stream stream, bool overwrite);
        Task<IFileLinkInfo> MoveFileAsync(FileLink source, FileLink destination, bool overwrite);
        Task DeleteFileAsync(FileLink file);

        Task<IFileSystemStructureLinkInfo> CreateDirectoryAsync(DirectoryLink directory);
        Task<IFileSystemStructureLinkInfo> MoveDirectoryAsync(DirectoryLink source, DirectoryLink destination);
        Task DeleteDirectoryAsync(DirectoryLink directory, bool recursive);

        /// <summary>
        /// FileSystemStructureLink.UpdateMetadataAsync keeps the returned info as the link's cached
        /// Info, then raises LinkChanged.
        /// </summary>
        Task<IFileSystemStructureLinkInfo> UpdateMetadataAsync(FileSystemStructureLink link, IFileSystemLinkMetadata metadata);
    }
}
