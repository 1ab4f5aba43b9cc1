/*
 * Wraps a store's hash text and prints it unchanged; links without file info report the shared
 * Empty instance.
 */
namespace FenraNix.IO;

public sealed class FileHash
{
    public static FileHash Empty { get; } = new FileHash(string.Empty);

    public string Value { get; }


    public FileHash(string value)
    {
        Value = value;
    }


    public override string ToString()
        => Value;
}
