/*
 * Promo type dropdown entry that also carries an optional upload order index, nullable flags for
 * required numeric fields, and an optional PromoPriceAlgorithm. Null on any of these leaves the
 * setting unset.
 */
namespace Cenovka.CrossStack.Shared.DTO;


/// <summary>
/// Table: PromoType
/// </summary>
public class PromoTypeDto: IDropdownCodeDto
{
    public System.Guid Id { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(255)]
    public string EntryLabel { get; set; } = null!;
    public int? UploadOrderIndex { get; set; }
    public bool? MandatoryRequiredNumericValues { get; set; }
    public bool? RequiresNumericField { get; set; }
    public bool? RequiresNumericField2 { get; set; }
    public bool? RequiresNumericField3 { get; set; }
    public bool IsHidden { get; set; }
    public PromoPriceAlgorithm? PromoPriceAlgorithm { get; set; }
}
