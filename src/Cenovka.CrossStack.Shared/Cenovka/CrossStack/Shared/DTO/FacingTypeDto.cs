/*
 * Facing type dropdown entry with nullable flags named after parts of
 * CollectableTaskFacingDataDto: the X/Y/Z dimensions, the location dropdown and each of its four
 * CF_ values.
 */
namespace Cenovka.CrossStack.Shared.DTO;


/// <summary>
/// Table: FacingType
/// </summary>
public class FacingTypeDto: IDropdownCodeDto
{
    public System.Guid Id { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string EntryLabel { get; set; } = null!;
    /// <summary>
    /// Null leaves a flag unset, which is not the same as false.
    /// </summary>
    public bool? AreXYZDimensionsVisible { get; set; }
    public bool? IsLocationDropdownVisible { get; set; }
    public bool? CollectFacingShare { get; set; }
    public bool? CollectFacingTopShare { get; set; }
    public bool? CollectCountOfFacings { get; set; }
    public bool? CollectTotalStock { get; set; }
    public bool IsHidden { get; set; }
}
