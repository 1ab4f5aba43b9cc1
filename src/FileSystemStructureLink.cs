using System;
using System.IO;
using System.Threading.Tasks;

namespace FenraNix.IO;

/// <summary>
/// A path in a file system. Its info is fetched from the store on first use; the changing calls
/// keep the info that the store returns, or clear it so that it is fetched again.
/// </summary>
public abstract class FileSystemStructureLink : IFileSystemLink
{
    private IFileSystemStructureLinkInfo _info;

    public FileSystem FileSystem { get; }
    public string FullName { get; }
    public string Name => FullName.Substring(FullName.LastIndexOf('/') + 1);

    public IFileSystemStructureLinkInfo Info
    {
        get => _info ??= FileSystem.ReadOperations.GetLinkInfo(FullName);
        internal set => _info = value;
    }

    public bool Exists => Info?.Exists ?? false;
    public abstract FileSystemLinkType Type { get; }
    public DateTime? CreationTime => Info?.CreationTime;
    public DateTime? ModifyTime => Info?.LastWriteTime;
    public bool IsHidden => Info?.IsHidden ?? false;
    public bool IsReadOnly => Info?.IsReadOnly ?? false;


    protected FileSystemStructureLink(FileSystem fileSystem, string fullName)
    {
        FileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        FullName = fullName;
    }
    protected FileSystemStructureLink(FileSystem fileSystem, IFileSystemStructureLinkInfo info)
        : this(fileSystem, info.FullName)
    {
        _info = info;
    }


    public void UpdateMetadata(IFileSystemLinkMetadata metadata)
    {
        Info = FileSystem.WriteOperations.UpdateMetadata(this, metadata);
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Changed);
    }
    public async Task UpdateMetadataAsync(IFileSystemLinkMetadata metadata)
    {
        Info = await FileSystem.WriteOperationsAsync.UpdateMetadataAsync(this, metadata).ConfigureAwait(false);
        FileSystem.OnLinkChanged(this, WatcherChangeTypes.Changed);
    }
}
