/*
 * The minimum a store must implement: reading and writing together.
 */
namespace FenraNix.IO.Operations
{
    public interface IFileSystemOperations : IFileSystemReadOperations, IFileSystemWriteOperations
    {
    }
}
