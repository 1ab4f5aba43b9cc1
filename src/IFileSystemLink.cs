/*
 * Anything with a full path; LocalWatcher matches events on this path alone.
 */
namespace FenraNix.IO;

public interface IFileSystemLink
{
    string FullName { get; }
}
