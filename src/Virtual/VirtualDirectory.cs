using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenraNix.IO.Systems;

namespace FenraNix.IO.Virtual;

/// <summary>
/// A directory of the virtual tree. Its entries are added directly, or filled once, lazily, by the
/// resolver given to the constructor. Root is the tree's root link, where a caller starts.
/// </summary>
public sealed class VirtualDirectory
{
    private readonly List<VirtualDirectoryEntry> _entries = new List<VirtualDirectoryEntry>();
    private readonly Func<Task<IEnumerable<VirtualDirectoryEntry>>> _resolver;
    private Task _resolveTask;
    private DirectoryLink _root;

    public IReadOnlyList<VirtualDirectoryEntry> Entries => _entries;
    public DirectoryLink Root => _root ??= VirtualFileSystemOperations.CreateRoot(this);

    public DateTime? CreateTime { get; set; }
    public DateTime? ModifyTime { get; set; }
    public bool IsHidden { get; set; }
    public bool IsReadOnly { get; set; }


    public VirtualDirectory()
    {
    }
    public VirtualDirectory(Func<Task<IEnumerable<VirtualDirectoryEntry>>> resolver)
    {
        _resolver = resolver;
    }


    public void Add(VirtualDirectoryEntry entry)
        => _entries.Add(entry);

    /// <summary>
    /// The value of the entry with this name, or null.
    /// </summary>
    public object Find(string name)
        => _entries.FirstOrDefault(x => x.Name == name)?.Value;

    public Task ResolveAsync()
        => _resolveTask ??= ResolveCoreAsync();
    private async Task ResolveCoreAsync()
    {
        if (_resolver == null)
            return;

        foreach (var entry in await _resolver().ConfigureAwait(false))
            Add(entry);
    }
}
