/*
 * Builds two in-memory stores, mounts a directory of each into one virtual tree, and then works
 * only through the tree's root and its file system. It sets a watcher on docs, writes and reads a
 * file, and overwrites it so that the older content comes back through the history. It then lists
 * the tree recursively and moves the file from the docs mount into the lazily filled media mount.
 * The last read goes straight to the media store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FenraNix.IO;
using FenraNix.IO.Stubs;
using FenraNix.IO.Virtual;

// Two stores, each a file system with one directory to mount.
var docs = new FileSystem(new MemoryFileSystemOperations("docs"));
var media = new FileSystem(new MemoryFileSystemOperations("media"));
// Each root link is made from its store's own info for "/", which the memory store always holds.
var docsRoot = new DirectoryLink(docs, docs.ReadOperations.GetLinkInfo("/"));
var mediaRoot = new DirectoryLink(media, media.ReadOperations.GetLinkInfo("/"));
// The directories must exist before the tree refers to them, and Create fails if the path is
// already taken.
docsRoot.GetDirectory("work").Create();
mediaRoot.GetDirectory("music").Create();

// A virtual tree: "docs" mounted directly, "media" filled lazily on first use.
var tree = new VirtualDirectory();
tree.Add(new VirtualDirectoryEntry("docs", docsRoot.GetDirectory("work")));
tree.Add(new VirtualDirectoryEntry("more", new VirtualDirectory(() =>
    Task.FromResult<IEnumerable<VirtualDirectoryEntry>>(new[] { new VirtualDirectoryEntry("media", mediaRoot.GetDirectory("music")) }))));
var root = tree.Root;
var fileSystem = root.FileSystem;

var watched = root.GetDirectory("docs");
// Because this watcher is not recursive, it reports only the direct children of docs, and the
// using declaration disposes it when the program ends.
using var watcher = watched.CreateWatcher(false);
watcher.Created += (sender, e) => Console.WriteLine($"watcher: created under {e.Link.FullName}");

var file = root.GetFile("docs/notes.txt");
// With overwrite false, the write fails if the file already exists.
file.Write(new MemoryStream(Encoding.UTF8.GetBytes("first draft")), false);
Console.WriteLine($"wrote {file.FullName}: {file.Length} bytes, hash {file.Hash}");
Console.WriteLine($"read back: {Read(file)}");

// The memory store keeps the replaced content as a version, newest first, so First() is expected
// to give the first draft.
file.Write(new MemoryStream(Encoding.UTF8.GetBytes("second draft")), true);
var version = file.GetHistoryVersions().First();
Console.WriteLine($"now: {Read(file)}; version of {version.ModifyTime:O}: {new StreamReader(version.Read()).ReadToEnd()}");

foreach (var directory in new[] { root, root.GetDirectory("docs") })
{
    var listing = fileSystem.ReadOperations.GetLinks(directory, new FileSystem.ListingOptions { Recursive = true });
    Console.WriteLine($"listing {directory.FullName}: " + string.Join(", ", listing.Select(x => x.FullName)));
}

var moved = root.GetFile("more/media/notes.txt");
// Both links come from root, so they share one file system, and Move hands the work to that file
// system's MoveFile instead of copying.
file.Move(moved, false, null);
Console.WriteLine($"moved: {file.FullName} exists {root.GetFile("docs/notes.txt").Exists}, {moved.FullName} reads {Read(moved)}");
// Reading through the media store's own root shows that the content arrived there.
Console.WriteLine($"in the media store: {Read(mediaRoot.GetFile("music/notes.txt"))}");

// Collects the whole content in memory and decodes it as UTF-8, the encoding the text was written
// in.
static string Read(FileLink file)
{
    var stream = new MemoryStream();
    file.Read(stream);
    return Encoding.UTF8.GetString(stream.ToArray());
}
