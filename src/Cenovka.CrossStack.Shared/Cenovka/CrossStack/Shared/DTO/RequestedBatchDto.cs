/*
 * Names a batch by sync code, wave code and store id, three strings that start null until they are
 * set.
 */
namespace Cenovka.CrossStack.Shared.DTO;

public class RequestedBatchDto
{
    public string SyncCode { get; set; } = null!;
    public string WaveCode { get; set; } = null!;
    public string StoreId { get; set; } = null!;
}
