namespace FenraNix.Utils;

public static class PathHelper
{
    /// <summary>
    /// Joins a name, or a relative path, to a path with one separator between them: "/" and "a"
    /// give "/a", "/a" and "b/c" give "/a/b/c".
    /// </summary>
    public static string Combine(string path, string name, char separator)
        => path.TrimEnd(separator) + separator + name.TrimStart(separator);
}
