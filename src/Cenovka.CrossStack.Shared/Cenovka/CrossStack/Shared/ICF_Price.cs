/*
 * Nullable task price fields; prices and the unit price are held as integers, not decimals.
 */
namespace Cenovka.CrossStack.Shared;

public interface ICF_Price
{
    int? CF_ActualPrice { get; set; }
    int? CF_RegularPrice { get; set; }
    bool? CF_RegularPriceIsMissing { get; set; }
    bool? CF_IsPromoPrice { get; set; }
    int? CF_PricePerUnit { get; set; }
}
