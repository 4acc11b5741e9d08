/*
 * Contract for an item that has a settable hidden flag.
 */
namespace Cenovka.CrossStack.Shared.DTO
{
    public interface IHidden
    {
        bool IsHidden { get; set; }
    }
}
