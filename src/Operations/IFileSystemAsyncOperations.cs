/*
 * Combines the async read and write contracts into one interface.
 */
namespace FenraNix.IO.Operations
{
    public interface IFileSystemAsyncOperations : IFileSystemAsyncReadOperations, IFileSystemAsyncWriteOperations
    {
    }
}
