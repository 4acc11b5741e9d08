/*
 * Country dropdown entry with an identifier, a label of up to 255 characters and a hidden flag.
 */
namespace Cenovka.CrossStack.Shared.DTO;


/// <summary>
/// Table: Country
/// </summary>
public class CountryDto: IDropdownCodeDto
{
    public System.Guid Id { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string EntryLabel { get; set; } = null!;
    public bool IsHidden { get; set; }
}
