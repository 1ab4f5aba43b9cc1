/*
 * Presents a read-only source as a full operations object. Lookups, reads, listings and path
 * correction go straight to the wrapped object, while every mutating method throws
 * NotSupportedException without reaching it. Permission checks always deny writing, and they take
 * read access from the wrapped object when it also implements the permissions interface. Dispose
 * passes on to the wrapped object only when that object is disposable.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FenraNix.IO.Operations
{
    internal class FileSystemOperationsWrapper : IFileSystemOperations, IFileSystemReadOperations, IFileSystemPermissionsOperations, IDisposable
    {
        private IFileSystemReadOperations Proxy { get; }
        public FileSystemOperationsWrapper(IFileSystemReadOperations operations)
        {
            Proxy = operations ?? throw new ArgumentNullException(nameof(operations));
        }

        public IFileSystemStructureLinkInfo GetLinkInfo(string fullName)
        {
            return Proxy.GetLinkInfo(fullName);
        }
        public Stream ReadFile(FileLink file)
        {
            return Proxy.ReadFile(file);
        }
        public IList<IFileSystemStructureLinkInfo> GetLinks(DirectoryLink directory, FileSystem.ListingOptions options)
        {
            return Proxy.GetLinks(directory, options);
        }
        public string CorrectPath(string path)
        {
            return Proxy.CorrectPath(path);
        }

        /// <summary>
        /// This and the following write, move, delete, create and metadata methods always throw,
        /// which matches HasWriteAccess returning false for every link.
        /// </summary>
        public IFileLinkInfo WriteFile(FileLink file, Stream stream)
        {
            throw new NotSupportedException();
        }
        public IFileLinkInfo MoveFile(FileLink source, FileLink destination)
        {
            throw new NotSupportedException();
        }
        public void DeleteFile(FileLink file)
        {
            throw new NotSupportedException();
        }
        public IFileSystemStructureLinkInfo CreateDirectory(DirectoryLink directory)
        {
            throw new NotSupportedException();
        }
        public IFileSystemStructureLinkInfo MoveDirectory(DirectoryLink source, DirectoryLink destination)
        {
            throw new NotSupportedException();
        }
        public void DeleteDirectory(DirectoryLink directory, bool recursive)
        {
            throw new NotSupportedException();
        }
        public IFileSystemStructureLinkInfo UpdateMetadata(FileSystemStructureLink link, IFileSystemLinkMetadata metadata)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// If the wrapped object lacks permission checks, the cast gives null and ?? turns that
        /// into true, so reading is allowed by default; a plain read-only source reports true for
        /// any link.
        /// </summary>
        public bool HasReadAccess(FileSystemStructureLink link)
        {
            return (Proxy as IFileSystemPermissionsOperations)?.HasReadAccess(link) ?? true;
        }
        public bool HasWriteAccess(FileSystemStructureLink link)
        {
            return false;
        }


        /// <summary>
        /// This does nothing when the wrapped object does not implement IDisposable.
        /// </summary>
        public void Dispose()
        {
            (Proxy as IDisposable)?.Dispose();
        }
    }
}
