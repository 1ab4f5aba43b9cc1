/*
 * Pairs a file link with one version's info and forwards reads and deletes to the history
 * operations after the history support check.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO;

/// <summary>
/// One kept version of a file; it is read and deleted through the history operations of the
/// file's file system.
/// </summary>
public sealed class FileVersionLink
{
    public FileLink File { get; }
    public IFileVersionLinkInfo Info { get; }
    public FileSystem FileSystem => File.FileSystem;

    /// <summary>
    /// These properties read the info given at construction and are never refreshed, so Delete does
    /// not change them.
    /// </summary>
    public bool Exists => Info.Exists;
    public DateTime CreationTime => Info.CreationTime;
    public DateTime ModifyTime => Info.ModifyTime;
    public string ContentPath => Info.ContentPath;
    public FileHash Hash => Info.Hash;
    public long Length => Info.Length;


    public FileVersionLink(FileLink file, IFileVersionLinkInfo info)
    {
        // Both arguments are required, so File and Info are never null afterwards.
        File = file ?? throw new ArgumentNullException(nameof(file));
        Info = info ?? throw new ArgumentNullException(nameof(info));
    }


    public Stream Read()
    {
        FileSystem.CheckFileHistorySupport();
        return FileSystem.HistoryOperations.ReadFileVersion(this);
    }
    public Task<Stream> ReadAsync()
    {
        FileSystem.CheckFileHistorySupport();
        return FileSystem.HistoryOperationsAsync.ReadFileVersionAsync(this);
    }

    public void Delete()
    {
        FileSystem.CheckFileHistorySupport();
        FileSystem.HistoryOperations.DeleteFileVersion(this);
    }
    public Task DeleteAsync()
    {
        FileSystem.CheckFileHistorySupport();
        return FileSystem.HistoryOperationsAsync.DeleteFileVersionAsync(this);
    }
}
