/*
 * Pairs a local record key string with the server task Guid.
 */
namespace Cenovka.CrossStack.Shared.DTO;

public class FreeItemDto
{
    public string LocalDbId { get; set; } = null!;
    public System.Guid ServerTaskId { get; set; }
}
