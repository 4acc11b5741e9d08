namespace Cenovka.CrossStack.Shared.DTO
{
    /// <summary>
    /// Dropdown entry sent by the server: the Id and label of <see cref="IDropdownCodeBaseDto"/>
    /// with the hidden flag.
    /// </summary>
    public interface IDropdownCodeDto : IDropdownCodeBaseDto, IHidden
    {
    }
}
