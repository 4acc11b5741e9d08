/*
 * Writes a stream to a named file in a public folder; keepOpen defaults to false.
 */
namespace ZenbeFen.Services;

public interface IPublicFolder
{
    Task WriteFileAsync(Stream stream, string fileName, bool keepOpen = false);
}
