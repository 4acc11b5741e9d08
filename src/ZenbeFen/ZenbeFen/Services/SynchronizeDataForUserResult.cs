/*
 * Carries the counters and flags that describe how one user's data synchronization ended.
 */
namespace ZenbeFen.Services
{
    public class SynchronizeDataForUserResult
    {
        /// <summary>
        /// Only the two error counts and the image-deletion flag decide success; LogUploaded and
        /// the picture counts never affect it.
        /// </summary>
        public bool IsSuccessful => DataSyncErrors == 0 && PictureUploadErrors == 0 && !UnableDeleteOldImages;

        public int DataSyncErrors { get; set; }

        public int PictureUploadErrors { get; set; }

        public bool LogUploaded { get; set; }
        
        public bool UnableDeleteOldImages { get; set; }

        public int NumberOfPicturesUploaded { get; set; }
        
        public int NumberOfRemainingPicturesToSynchronizeOverWifiOrEthernet { get; set; }
    }
}
