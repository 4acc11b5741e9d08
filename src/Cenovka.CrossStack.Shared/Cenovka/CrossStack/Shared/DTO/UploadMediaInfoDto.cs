/*
 * Holds one SAS URI string for a media upload; it is null until assigned.
 */
namespace Cenovka.CrossStack.Shared.DTO;

public class UploadMediaInfoDto
{
    public string SasUri { get; set; } = null!;
}
