// Stand-in for a real storage back end (a disk, a drive on a server): a small in-memory store for the tests and the example, never part of the library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using FenraNix.IO.Operations;

namespace FenraNix.IO.Stubs;

/// <summary>
/// Keeps directories and files by full path ("/" always exists). Overwriting a file keeps its
/// previous content as a version; files are read directly through read-only streams.
/// </summary>
public sealed class MemoryFileSystemOperations : IFileSystemOperations,
    IFileSystemDirectReadWriteOperations,
    IFileSystemHistoryOperations,
    IFileSystemAsyncHistoryOperations,
    IFileSystemPermissionsOperations
{
    private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry> { ["/"] = new Entry(null) };

    public string Kind => "memory";
    public string Name { get; }


    public MemoryFileSystemOperations(string name)
    {
        Name = name;
    }


    public IFileSystemStructureLinkInfo GetLinkInfo(string fullName)
        => new Info(fullName, _entries.GetValueOrDefault(fullName));

    public void ReadFile(FileLink file, Stream stream)
    {
        var content = Get(file.FullName, false).Content;
        stream.Write(content, 0, content.Length);
    }

    public IList<IFileSystemStructureLinkInfo> GetLinks(DirectoryLink directory, FileSystem.ListingOptions options)
    {
        Get(directory.FullName, true);
        var prefixLength = directory.FullName.TrimEnd('/').Length + 1;
        return Below(directory.FullName)
            .Where(x => options.Recursive || x.IndexOf('/', prefixLength) < 0)
            .OrderBy(x => x, StringComparer.Ordinal)
            .Select(x => (IFileSystemStructureLinkInfo)new Info(x, _entries[x]))
            .ToList();
    }

    public IFileLinkInfo WriteFile(FileLink file, Stream stream, bool overwrite)
    {
        var old = CheckTarget(file.FullName, overwrite);
        var content = new MemoryStream();
        stream.CopyTo(content);
        var entry = new Entry(content.ToArray());
        if (old != null)
        {
            entry.CreationTime = old.CreationTime;
            entry.IsHidden = old.IsHidden;
            entry.Versions.Add(new Version(old.Content, old.LastWriteTime));
            entry.Versions.AddRange(old.Versions);
        }
        _entries[file.FullName] = entry;
        return new Info(file.FullName, entry);
    }
    public IFileLinkInfo MoveFile(FileLink source, FileLink destination, bool overwrite)
    {
        var entry = Get(source.FullName, false);
        CheckTarget(destination.FullName, overwrite);
        _entries.Remove(source.FullName);
        _entries[destination.FullName] = entry;
        return new Info(destination.FullName, entry);
    }
    public void DeleteFile(FileLink file)
    {
        CheckWritable(Get(file.FullName, false), file.FullName);
        _entries.Remove(file.FullName);
    }

    public IFileSystemStructureLinkInfo CreateDirectory(DirectoryLink directory)
    {
        CheckTarget(directory.FullName, false);
        return new Info(directory.FullName, _entries[directory.FullName] = new Entry(null));
    }
    public IFileSystemStructureLinkInfo MoveDirectory(DirectoryLink source, DirectoryLink destination)
    {
        Get(source.FullName, true);
        CheckTarget(destination.FullName, false);
        foreach (var path in Below(source.FullName).Append(source.FullName).ToList())
        {
            _entries[destination.FullName + path.Substring(source.FullName.Length)] = _entries[path];
            _entries.Remove(path);
        }
        return GetLinkInfo(destination.FullName);
    }
    public void DeleteDirectory(DirectoryLink directory, bool recursive)
    {
        Get(directory.FullName, true);
        var below = Below(directory.FullName).ToList();
        if (below.Count > 0 && !recursive)
            throw new IOException($"The directory {directory.FullName} is not empty.");

        below.ForEach(x => CheckWritable(_entries[x], x));
        foreach (var path in below.Append(directory.FullName))
            _entries.Remove(path);
    }

    public IFileSystemStructureLinkInfo UpdateMetadata(FileSystemStructureLink link, IFileSystemLinkMetadata metadata)
    {
        var entry = Get(link.FullName, link.Type == FileSystemLinkType.Directory);
        entry.IsHidden = metadata.IsHidden ?? entry.IsHidden;
        entry.IsReadOnly = metadata.IsReadOnly ?? entry.IsReadOnly;
        entry.LastWriteTime = metadata.LastWriteTime ?? entry.LastWriteTime;
        return new Info(link.FullName, entry);
    }

    public FileAccess GetSupportedDirectAccess(FileLink file)
        => _entries.TryGetValue(file.FullName, out var entry) && entry.Content != null ? FileAccess.Read : default(FileAccess);
    /// <summary>
    /// Only read streams open in this store: any other access throws, and overwrite is never used.
    /// </summary>
    public Stream OpenFileStream(FileLink file, FileAccess access, bool overwrite)
    {
        if (access != FileAccess.Read)
            throw new NotSupportedException("Only read streams are opened.");

        return new MemoryStream(Get(file.FullName, false).Content, false);
    }

    public IFileVersionLinkInfo GetFileVersionInfo(FileLink file, DateTime modifyTime)
        => Get(file.FullName, false).Versions.FirstOrDefault(x => x.ModifyTime == modifyTime);
    public Stream ReadFileVersion(FileVersionLink file)
        => new MemoryStream(GetVersion(file).Content, false);
    public void DeleteFileVersion(FileVersionLink file)
    {
        var version = GetVersion(file);
        var entry = Get(file.File.FullName, false);
        CheckWritable(entry, file.File.FullName);
        entry.Versions.Remove(version);
    }
    public IList<IFileVersionLinkInfo> GetFileVersions(FileLink file)
        => Get(file.FullName, false).Versions.ToList<IFileVersionLinkInfo>();

    public Task<IFileVersionLinkInfo> GetFileVersionInfoAsync(FileLink file, DateTime modifyTime)
        => Task.FromResult(GetFileVersionInfo(file, modifyTime));
    public Task<Stream> ReadFileVersionAsync(FileVersionLink file)
        => Task.FromResult(ReadFileVersion(file));
    public Task DeleteFileVersionAsync(FileVersionLink file)
        => Task.Run(() => DeleteFileVersion(file));
    public Task<IList<IFileVersionLinkInfo>> GetFileVersionsAsync(FileLink file)
        => Task.FromResult(GetFileVersions(file));

    public bool HasReadAccess(FileVersionLink link)
        => FindVersion(link) != null;
    public bool HasWriteAccess(FileVersionLink link)
        => FindVersion(link) != null && !_entries[link.File.FullName].IsReadOnly;

    /// <summary>
    /// This store reports read access for every link, even for a path where nothing exists.
    /// </summary>
    public bool HasReadAccess(FileSystemStructureLink link)
        => true;
    public bool HasWriteAccess(FileSystemStructureLink link)
        => !(_entries.GetValueOrDefault(link.FullName)?.IsReadOnly ?? false);


    private Entry Get(string fullName, bool directory)
    {
        if (_entries.TryGetValue(fullName, out var entry) && (entry.Content == null) == directory)
            return entry;

        throw directory ? new DirectoryNotFoundException($"No directory {fullName}.") : new FileNotFoundException($"No file {fullName}.", fullName);
    }
    /// <summary>
    /// Checks that the parent directory exists and that an existing target may be replaced;
    /// returns the existing entry, or null.
    /// </summary>
    private Entry CheckTarget(string fullName, bool overwrite)
    {
        Get(fullName.Substring(0, Math.Max(1, fullName.LastIndexOf('/'))), true);
        if (!_entries.TryGetValue(fullName, out var entry))
            return null;
        if (!overwrite || entry.Content == null)
            throw new IOException($"{fullName} already exists.");

        CheckWritable(entry, fullName);
        return entry;
    }
    private static void CheckWritable(Entry entry, string fullName)
    {
        if (entry.IsReadOnly)
            throw new UnauthorizedAccessException($"{fullName} is read-only.");
    }
    /// <summary>
    /// The paths of everything below the directory.
    /// </summary>
    private IEnumerable<string> Below(string fullName)
    {
        var prefix = fullName.TrimEnd('/') + "/";
        return _entries.Keys.Where(x => x.Length > prefix.Length && x.StartsWith(prefix, StringComparison.Ordinal));
    }

    private Version FindVersion(FileVersionLink file)
        => _entries.GetValueOrDefault(file.File.FullName)?.Versions.FirstOrDefault(x => x.ModifyTime == file.ModifyTime);
    private Version GetVersion(FileVersionLink file)
        => FindVersion(file) ?? throw new FileNotFoundException($"No version of {file.File.FullName} at {file.ModifyTime:O}.");

    private static FileHash ToHash(byte[] content)
        => new FileHash(Convert.ToHexString(SHA256.HashData(content)).ToLowerInvariant());


    /// <summary>
    /// A directory where Content is null, else a file; Versions hold a file's earlier contents,
    /// newest first.
    /// </summary>
    private sealed class Entry
    {
        public byte[] Content { get; }
        public DateTime CreationTime { get; set; } = DateTime.UtcNow;
        public DateTime LastWriteTime { get; set; } = DateTime.UtcNow;
        public bool IsHidden { get; set; }
        public bool IsReadOnly { get; set; }
        public List<Version> Versions { get; } = new List<Version>();

        public Entry(byte[] content)
        {
            Content = content;
        }
    }
    private sealed class Info : IFileLinkInfo
    {
        private readonly Entry _entry;

        public string FullName { get; }
        public bool Exists => _entry != null;
        public bool? IsDirectory => _entry == null ? null : _entry.Content == null;
        public DateTime? CreationTime => _entry?.CreationTime;
        public DateTime? LastWriteTime => _entry?.LastWriteTime;
        public bool IsHidden => _entry?.IsHidden ?? false;
        public bool IsReadOnly => _entry?.IsReadOnly ?? false;
        /// <summary>
        /// No content path is ever given in this store, because contents are held only in memory.
        /// </summary>
        public string ContentPath => null;
        public FileHash Hash => _entry?.Content == null ? FileHash.Empty : ToHash(_entry.Content);
        public long Length => _entry?.Content?.Length ?? 0;

        public Info(string fullName, Entry entry)
        {
            FullName = fullName;
            _entry = entry;
        }
    }
    private sealed class Version : IFileVersionLinkInfo
    {
        public byte[] Content { get; }
        public bool Exists => true;
        public DateTime CreationTime { get; } = DateTime.UtcNow;
        public DateTime ModifyTime { get; }
        public string ContentPath => null;
        public FileHash Hash => ToHash(Content);
        public long Length => Content.Length;

        public Version(byte[] content, DateTime modifyTime)
        {
            Content = content;
            ModifyTime = modifyTime;
        }
    }
}
