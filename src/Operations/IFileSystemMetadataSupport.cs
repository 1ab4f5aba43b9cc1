/*
 * Flags telling which kinds of metadata a store can keep.
 */
namespace FenraNix.IO.Operations
{
    public interface IFileSystemMetadataSupport
    {
        bool SupportsIsHiddenMetadata { get; }
        bool SupportsIsReadOnlyMetadata { get; }
        bool SupportsLastWriteTimeMetadata { get; }
    }
}
