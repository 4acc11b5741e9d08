/*
 * Holds error texts and an SAS URI for uploading logs. IsSuccessfull is true only when both error
 * texts are null, empty or whitespace, whatever the URI holds.
 */
namespace ZenbeFen.Services
{
    public class CheckTimeAndApplicationVersionForUserAndGetUploadLogUriResult
    {
        public string ErrorDialogMessage { get; set; }

        public string ErrorHeadlineMessage { get; set; }

        public string UploadLogSasUri { get; set; }

        public bool IsSuccessfull => string.IsNullOrWhiteSpace(ErrorHeadlineMessage) && string.IsNullOrWhiteSpace(ErrorDialogMessage);
    }
}
