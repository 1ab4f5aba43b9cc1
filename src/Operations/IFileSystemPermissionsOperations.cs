/*
 * Read and write permission queries for a single link.
 */
namespace FenraNix.IO.Operations
{
    public interface IFileSystemPermissionsOperations
    {
        bool HasReadAccess(FileSystemStructureLink link);
        bool HasWriteAccess(FileSystemStructureLink link);
    }
}
