namespace FenraNix.IO.Virtual;

/// <summary>
/// A named entry of a virtual directory: a nested VirtualDirectory, or a mounted file or directory
/// of another file system.
/// </summary>
public sealed class VirtualDirectoryEntry
{
    public string Name { get; }
    public object Value { get; }


    public VirtualDirectoryEntry(string name, VirtualDirectory directory)
    {
        Name = name;
        Value = directory;
    }
    public VirtualDirectoryEntry(string name, FileSystemStructureLink link)
    {
        Name = name;
        Value = link;
    }
}
