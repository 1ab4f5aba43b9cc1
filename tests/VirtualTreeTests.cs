/*
 * Tests a virtual directory tree that mounts links from separate in-memory file systems. Each test
 * checks that reads, writes, listings, moves, deletes, metadata, history and watchers used through
 * tree paths act on the backing stores and report tree paths. The constructor builds the stores
 * and the tree, and xUnit runs it again for each test. The fields let a test compare a tree link
 * with the store link it maps to. The helpers at the end make stores, wrap text in streams and
 * read files back as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FenraNix.IO.Stubs;
using FenraNix.IO.Virtual;
using Xunit;

namespace FenraNix.IO.Tests;

/// <summary>
/// Each job of the virtual tree, through its root: "/docs" mounts the root of one memory store,
/// "/b.txt" mounts a file of it, "/more" is filled lazily with "media", which mounts "/music" of another.
/// </summary>
public class VirtualTreeTests
{
    /// <summary>
    /// Root link of the "docs" store, used to check what tree operations did to that store.
    /// </summary>
    private readonly DirectoryLink _docs;
    /// <summary>
    /// The "music" directory inside the separate "media" store, which the tree shows as
    /// "/more/media".
    /// </summary>
    private readonly DirectoryLink _music;
    private readonly DirectoryLink _root;
    /// <summary>
    /// File system of the tree root, so its operation sets take tree paths such as "/docs/a".
    /// </summary>
    private FileSystem Tree => _root.FileSystem;

    public VirtualTreeTests()
    {
        // The stores and their content are made before the tree, because each tree entry wraps an
        // existing link.
        _docs = StoreRoot("docs");
        _music = StoreRoot("media").GetDirectory("music");
        // Created up front so that "/more/media" resolves to an existing directory.
        _music.Create();
        _docs.GetDirectory("a").Create();
        _docs.GetFile("a/b.txt").Write(Text("b"), false);

        var tree = new VirtualDirectory();
        tree.Add(new VirtualDirectoryEntry("docs", _docs));
        tree.Add(new VirtualDirectoryEntry("b.txt", _docs.GetFile("a/b.txt")));
        // The entries of "more" come from this delegate, so "media" is produced on demand rather
        // than stored in the tree.
        tree.Add(new VirtualDirectoryEntry("more", new VirtualDirectory(() =>
            Task.FromResult<IEnumerable<VirtualDirectoryEntry>>(new[] { new VirtualDirectoryEntry("media", _music) }))));
        _root = tree.Root;
    }

    [Fact]
    public async Task BrowsesTheTree()
    {
        Assert.True(Tree.ReadOperations.GetLinkInfo("/").IsDirectory);
        // A trailing slash still resolves to the lazily filled directory.
        Assert.True(Tree.ReadOperations.GetLinkInfo("/more/").IsDirectory);
        Assert.True(_root.GetDirectory("docs").Info.IsDirectory);
        Assert.Equal("b", Read(_root.GetFile("docs/a/b.txt")));
        // A missing name inside a mounted store still gives a link that reports not existing,
        // while a name the tree lacks (next line) gives null info.
        Assert.False(_root.GetFile("docs/a/missing.txt").Exists);
        Assert.Null(_root.GetFile("missing").Info);
        Assert.Equal("b", Read(_root.GetFile("b.txt")));
        // A path going below a file mount resolves to nothing.
        Assert.Null(_root.GetFile("b.txt/c").Info);
        Assert.True(_root.GetDirectory("more/media").Exists);

        var recursive = new FileSystem.ListingOptions { Recursive = true };
        // Only the three mount entries appear, in the order they were added; recursion from the
        // root does not descend into the mounts.
        Assert.Equal(new[] { "/docs", "/b.txt", "/more" }, Tree.ReadOperations.GetLinks(_root, recursive).Select(x => x.FullName));
        // Listing from the mount itself does recurse into the store, and names come back as tree
        // paths.
        Assert.Equal(new[] { "/docs/a", "/docs/a/b.txt" }, Tree.ReadOperations.GetLinks(_root.GetDirectory("docs"), recursive).Select(x => x.FullName));
        // Content added to the store after the tree was built is still listed through the lazy
        // mount.
        _music.GetDirectory("x").Create();
        _music.GetFile("x/y.txt").Write(Text("y"), false);
        var listed = await Tree.ReadOperationsAsync.GetLinksAsync(_root.GetDirectory("more/media"), recursive);
        Assert.Equal(new[] { "/more/media/x", "/more/media/x/y.txt" }, listed.Select(x => x.FullName));
    }

    [Fact]
    public async Task ReadsAndWritesFiles()
    {
        var file = _root.GetFile("more/media/new.txt");
        file.Write(Text("one"), false);
        Assert.Equal("one", Read(_music.GetFile("new.txt")));
        // The second argument is the overwrite flag, so false on an existing file throws.
        Assert.Throws<IOException>(() => file.Write(Text("two"), false));

        await file.WriteAsync(Text("three"), true);
        var content = new MemoryStream();
        await _root.GetFile("more/media/new.txt").ReadAsync(content);
        Assert.Equal("three", Encoding.UTF8.GetString(content.ToArray()));
        // Five is the UTF-8 byte count of "three", proving the overwrite replaced rather than
        // appended.
        Assert.Equal(5, file.Length);
        await Assert.ThrowsAsync<IOException>(() => _root.GetFile("more/media/new.txt").WriteAsync(Text("four"), false));
    }

    [Fact]
    public async Task OpensDirectStreams()
    {
        var file = _root.GetFile("docs/a/b.txt");
        var direct = Tree.DirectReadWriteOperations;
        // Only read access is offered, so the write stream below is refused.
        Assert.Equal(FileAccess.Read, direct.GetSupportedDirectAccess(file));
        using (var stream = direct.OpenFileStream(file, FileAccess.Read, false))
            Assert.Equal("b", new StreamReader(stream).ReadToEnd());
        Assert.Throws<NotSupportedException>(() => direct.OpenFileStream(file, FileAccess.Write, true));
        // The read-operations object also implements the async direct interface, and ReadWrite is
        // rejected there too.
        await Assert.ThrowsAsync<NotSupportedException>(() => ((Operations.IFileSystemAsyncDirectReadWriteOperations)Tree.ReadOperations).OpenFileStreamAsync(file, FileAccess.ReadWrite, true));
    }

    [Fact]
    public async Task ChangesTheTree()
    {
        _root.GetDirectory("docs/c").Create();
        Assert.True(_docs.GetDirectory("c").Exists);

        var file = _root.GetFile("docs/a/b.txt");
        var inside = _root.GetFile("docs/c/b.txt");
        // Moves within one mount, from "a" to "c" in the docs store.
        file.Move(inside, false, null);
        Assert.False(_docs.GetFile("a/b.txt").Exists);
        Assert.Equal("b", Read(_docs.GetFile("c/b.txt")));

        _music.GetFile("b.txt").Write(Text("taken"), false);
        // Without overwrite, an occupied destination throws and the source stays in place.
        Assert.Throws<IOException>(() => inside.Move(_root.GetFile("more/media/b.txt"), false, null));
        Assert.True(_docs.GetFile("c/b.txt").Exists);
        // With overwrite the file crosses stores: it leaves docs and replaces "taken" in media.
        await inside.MoveAsync(_root.GetFile("more/media/b.txt"), true, null);
        Assert.False(_docs.GetFile("c/b.txt").Exists);
        Assert.Equal("b", Read(_music.GetFile("b.txt")));
        _root.GetFile("more/media/b.txt").Delete();
        Assert.False(_music.GetFile("b.txt").Exists);

        _docs.GetFile("c/d.txt").Write(Text("d"), false);
        _root.GetDirectory("docs/c").Move(_root.GetDirectory("docs/e"), false, null);
        Assert.Equal("d", Read(_docs.GetFile("e/d.txt")));
        // A directory moved across stores carries its file "d.txt" with it.
        await _root.GetDirectory("docs/e").MoveAsync(_root.GetDirectory("more/media/e"), false, null);
        Assert.False(_docs.GetDirectory("e").Exists);
        Assert.Equal("d", Read(_music.GetFile("e/d.txt")));

        var moved = _root.GetDirectory("more/media/e");
        // A non-recursive delete of a non-empty directory throws, and the recursive one below
        // removes it.
        Assert.Throws<IOException>(() => moved.Delete(false));
        moved.Delete(true);
        Assert.False(_music.GetDirectory("e").Exists);
    }

    [Fact]
    public void UpdatesMetadataAndChecksAccess()
    {
        var file = _root.GetFile("docs/a/b.txt");
        var permissions = Tree.PermissionsOperations;
        Assert.True(permissions.HasWriteAccess(file));

        // Metadata set through the tree lands on the store's file, as the next lines check.
        file.UpdateMetadata(new FileSystemLinkMetadata { IsReadOnly = true, IsHidden = true });
        var real = _docs.GetFile("a/b.txt");
        Assert.True(real.IsReadOnly && real.IsHidden);
        Assert.True(file.IsReadOnly);
        // Read-only removes write access on the file only; read access and the root's write access
        // remain.
        Assert.False(permissions.HasWriteAccess(_root.GetFile("docs/a/b.txt")));
        Assert.True(permissions.HasReadAccess(file));
        Assert.True(permissions.HasWriteAccess(_root));
        Assert.Throws<InvalidOperationException>(() => _root.GetFile("docs/missing.txt").UpdateMetadata(new FileSystemLinkMetadata { IsHidden = true }));
    }

    [Fact]
    public async Task KeepsFileHistory()
    {
        var file = _root.GetFile("docs/a/b.txt");
        // Modify time of the constructor's write, later used as the key of the oldest version.
        var firstWrite = _docs.GetFile("a/b.txt").ModifyTime.Value;
        file.Write(Text("b2"), true);
        await file.WriteAsync(Text("b3"), true);

        var versions = file.GetHistoryVersions().ToList();
        // Two overwrites leave two versions, newest first: index 0 holds "b2" and index 1 holds
        // the original "b".
        Assert.Equal(2, versions.Count);
        Assert.Equal(firstWrite, versions[1].ModifyTime);
        Assert.Equal("b2", new StreamReader(versions[0].Read()).ReadToEnd());

        // A version is found by its modify time and can be wrapped in a link and deleted.
        var found = new FileVersionLink(file, Tree.HistoryOperations.GetFileVersionInfo(file, firstWrite));
        Assert.Equal("b", new StreamReader(await found.ReadAsync()).ReadToEnd());
        Assert.True(Tree.HistoryOperations.HasWriteAccess(found));
        found.Delete();
        Assert.Equal(versions[0].ModifyTime, Assert.Single(await file.GetHistoryVersionsAsync()).ModifyTime);
        // Once deleted, looking up the same time returns null.
        Assert.Null(await Tree.HistoryOperationsAsync.GetFileVersionInfoAsync(file, firstWrite));

        await versions[0].DeleteAsync();
        Assert.Empty(file.GetHistoryVersions());
    }

    [Fact]
    public void WatchesChanges()
    {
        var docs = _root.GetDirectory("docs");
        var seen = new List<string>();
        // With false, events are reported under the watched directory's own path, and the write in
        // the nested "a" adds nothing.
        using (var watcher = docs.CreateWatcher(false))
        {
            watcher.Created += (sender, e) => seen.Add("created " + e.Link.FullName);
            watcher.Changed += (sender, e) => seen.Add("changed " + e.Link.FullName);
            _root.GetFile("docs/new.txt").Write(Text("n"), false);
            _root.GetFile("docs/new.txt").Write(Text("m"), true);
            _root.GetFile("docs/a/deeper.txt").Write(Text("d"), false);
        }
        // Made after disposal, so it is not recorded.
        _root.GetFile("docs/after.txt").Write(Text("a"), false);
        Assert.Equal(new[] { "created /docs", "changed /docs" }, seen);

        seen.Clear();
        var local = _root.CreateWatcher(true);
        local.Deleted += (sender, e) => seen.Add("deleted " + e.Link.FullName);
        // Moved events carry both tree paths, even when the move crosses stores.
        local.Moved += (sender, e) => seen.Add($"moved {e.Link.FullName} {e.Destination.FullName}");
        _root.GetFile("docs/new.txt").Move(_root.GetFile("more/media/new.txt"), false, null);
        _root.GetFile("more/media/new.txt").Delete();
        local.Dispose();
        // Happens after Dispose, so only the move and the first delete are seen.
        _root.GetFile("docs/after.txt").Delete();
        Assert.Equal(new[] { "moved /docs/new.txt /more/media/new.txt", "deleted /more/media/new.txt" }, seen);
    }


    /// <summary>
    /// Each call builds a separate memory store, so "docs" and "media" are different file systems,
    /// and returns a link to its "/".
    /// </summary>
    private static DirectoryLink StoreRoot(string name)
    {
        var fileSystem = new FileSystem(new MemoryFileSystemOperations(name));
        return new DirectoryLink(fileSystem, fileSystem.ReadOperations.GetLinkInfo("/"));
    }
    /// <summary>
    /// A new stream for each write, holding the UTF-8 bytes of the text.
    /// </summary>
    private static Stream Text(string text)
        => new MemoryStream(Encoding.UTF8.GetBytes(text));
    /// <summary>
    /// Copies the whole file into memory and decodes it as UTF-8.
    /// </summary>
    private static string Read(FileLink file)
    {
        var content = new MemoryStream();
        file.Read(content);
        return Encoding.UTF8.GetString(content.ToArray());
    }
}
