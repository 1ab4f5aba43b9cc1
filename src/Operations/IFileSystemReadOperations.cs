/*
 * Gives the store's identity through Kind and Name, plus path lookup, reading content into the
 * caller's stream, and directory listing.
 */
using System.Collections.Generic;
using System.IO;

namespace FenraNix.IO.Operations
{
    public interface IFileSystemReadOperations
    {
        string Kind { get; }
        string Name { get; }

        IFileSystemStructureLinkInfo GetLinkInfo(string fullName);
        void ReadFile(FileLink file, Stream stream);
        IList<IFileSystemStructureLinkInfo> GetLinks(DirectoryLink directory, FileSystem.ListingOptions options);
    }
}
