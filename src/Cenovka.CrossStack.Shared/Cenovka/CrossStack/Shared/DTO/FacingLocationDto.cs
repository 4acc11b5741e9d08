/*
 * Facing location dropdown entry; unlike the other dropdown DTOs here, its label is limited to 50
 * characters.
 */
namespace Cenovka.CrossStack.Shared.DTO;


/// <summary>
/// Table: FacingLocation
/// </summary>
public class FacingLocationDto: IDropdownCodeDto
{
    public System.Guid Id { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(50)]
    public string EntryLabel { get; set; } = null!;
    public bool IsHidden { get; set; }
}
