/*
 * Like FreeItemDto, but both identifiers are nullable, so either one may be missing.
 */
namespace Cenovka.CrossStack.Shared.DTO;

public class IgnoredFreeItemDto
{
    public string? LocalDbId { get; set; }
    public System.Guid? ServerTaskId { get; set; }
}
