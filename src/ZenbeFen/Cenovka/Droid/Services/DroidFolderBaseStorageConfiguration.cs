/*
 * Builds an Android database path by joining the given file name to the folder that
 * Environment.SpecialFolder.UserProfile reports.
 */
using dalvetec.shared.xapps;

namespace Cenovka.Droid.Services
{
    public class DroidFolderBaseStorageConfiguration : IFolderBaseStorageConfiguration
    {
        public string GetDatabasePath(string databaseFileName)
        {
            var storagePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string databasePath = Path.Combine(storagePath, databaseFileName);
            return databasePath;
        }
    }
}
