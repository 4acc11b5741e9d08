/*
 * Declares conversions between integer and decimal promo values for the X, Y and Z slots of a
 * PromoPriceAlgorithm. The Integer methods take a decimal? and return int?, and the Decimal
 * methods do the reverse, each using a priceMultiplierDivisor. A value can therefore be moved to
 * integer storage and read back as a decimal.
 */
namespace Cenovka.CrossStack.Shared.Utils
{
    public interface IPromoAlgorithmUtilities
    {
        int? GetPromoTypeNumericValueIntegerForXValue(PromoPriceAlgorithm? promoPriceAlgorithm, decimal? rawPromoTypeNumericValue, int priceMultiplierDivisor);
        int? GetPromoTypeNumericValueIntegerForYValue(PromoPriceAlgorithm? promoPriceAlgorithm, decimal? rawPromoTypeNumericValue, int priceMultiplierDivisor);
        int? GetPromoTypeNumericValueIntegerForZValue(PromoPriceAlgorithm? promoPriceAlgorithm, decimal? rawPromoTypeNumericValue, int priceMultiplierDivisor);

        decimal? GetPromoTypeNumericValueDecimalForXValue(PromoPriceAlgorithm? promoPriceAlgorithm, int? promoTypeNumericValue, int priceMultiplierDivisor);
        decimal? GetPromoTypeNumericValueDecimalForYValue(PromoPriceAlgorithm? promoPriceAlgorithm, int? promoTypeNumericValue, int priceMultiplierDivisor);
        decimal? GetPromoTypeNumericValueDecimalForZValue(PromoPriceAlgorithm? promoPriceAlgorithm, int? promoTypeNumericValue, int priceMultiplierDivisor);
    }
}
