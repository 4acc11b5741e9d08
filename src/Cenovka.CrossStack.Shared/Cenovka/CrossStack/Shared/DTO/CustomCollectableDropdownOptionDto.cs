/*
 * One option of a custom collectable dropdown: an integer DropdownIndex beside the usual
 * identifier, a label of up to 255 characters and a hidden flag.
 */
namespace Cenovka.CrossStack.Shared.DTO;


/// <summary>
/// Table: CustomCollectableDropdownOption
/// </summary>
public class CustomCollectableDropdownOptionDto : IDropdownCodeDto
{
    public System.Guid Id { get; set; }
    public int DropdownIndex { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string EntryLabel { get; set; } = null!;
    public bool IsHidden { get; set; }
}
