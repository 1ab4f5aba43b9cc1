/*
 * File info adds a content path, a hash and a length to the structure info.
 */
namespace FenraNix.IO;

public interface IFileLinkInfo : IFileSystemStructureLinkInfo
{
    string ContentPath { get; }
    FileHash Hash { get; }
    long Length { get; }
}
