/*
 * Tells files from directories; each link class reports its kind through Type.
 */
namespace FenraNix.IO;

public enum FileSystemLinkType
{
    File,
    Directory
}
