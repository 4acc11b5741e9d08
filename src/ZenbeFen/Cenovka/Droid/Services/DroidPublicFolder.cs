/*
 * Android IPublicFolder naming a log folder, where WriteFileAsync completes without touching the
 * stream or the file system.
 */
using ZenbeFen.Services;

namespace Cenovka.Droid.Services
{
    public class DroidPublicFolder : IPublicFolder
    {
        public const string CenovkaLogFolder = "cenovka-logs";

        public async Task WriteFileAsync(Stream inputStream, string fileName, bool keepOpen = false)
        {
        }
    }
}
