/*
 * Converts promo numeric parameters between the decimal values entered and the integers stored,
 * according to the promo algorithm. Integer methods multiply by priceMultiplierDivisor and
 * truncate; Decimal methods divide by it, so each pair undoes the other for the slots it scales.
 * The X slot is scaled for the three BuyCurrencyX algorithms, the Y slot for the five CurrencyY
 * algorithms, and the Z slot never. Any other algorithm, including null, passes values through
 * unscaled.
 */
namespace Cenovka.CrossStack.Shared.Utils
{
    public class PromoAlgorithmUtilities : IPromoAlgorithmUtilities
    {

        public int? GetPromoTypeNumericValueIntegerForXValue(
            PromoPriceAlgorithm? promoPriceAlgorithm, decimal? rawPromoTypeNumericValue, int priceMultiplierDivisor)
        {

            // Example with priceMultiplierDivisor 100 and BuyCurrencyXGetCurrencyYOff: 12.5
            // becomes 1250. Under an algorithm not listed, the same 12.5 stays 12.5 and is then
            // truncated to 12.
            var mathResult = promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetYPercOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff
                    ? rawPromoTypeNumericValue * priceMultiplierDivisor
                    : rawPromoTypeNumericValue;

            if (mathResult.HasValue)
            {
                // decimal.ToInt32 truncates toward zero, so 12.345 scaled by 100 gives 1234. It
                // throws OverflowException when the value falls outside the int range.
                return decimal.ToInt32(mathResult.Value);
            }
            else //mathresult has no value
            {
                return null;
            }
        }

        public decimal? GetPromoTypeNumericValueDecimalForXValue(
            PromoPriceAlgorithm? promoPriceAlgorithm, int? promoTypeNumericValue, int priceMultiplierDivisor)
        {
            // The division is lifted: a null value gives null, while a non-null value with a
            // divisor of 0 throws DivideByZeroException. For example, 1250 with divisor 100
            // returns 12.5, which undoes the Integer method.
            var mathResult = promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetYPercOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff
                    ? promoTypeNumericValue / (decimal)priceMultiplierDivisor
                    : promoTypeNumericValue;
            return mathResult;
        }


        public int? GetPromoTypeNumericValueIntegerForYValue(
            PromoPriceAlgorithm? promoPriceAlgorithm, decimal? rawPromoTypeNumericValue, int priceMultiplierDivisor)
        {
            var mathResult = promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyVolXGetCurrencyYOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyVolXAtCurrencyY ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.CurrencyYOff
                    ? rawPromoTypeNumericValue * priceMultiplierDivisor
                    : rawPromoTypeNumericValue;

            if (mathResult.HasValue)
            {
                return decimal.ToInt32(mathResult.Value);
            }
            else //mathresult has no value
            {
                return null;
            }

        }

        public decimal? GetPromoTypeNumericValueDecimalForYValue(
            PromoPriceAlgorithm? promoPriceAlgorithm, int? promoTypeNumericValue, int priceMultiplierDivisor)
        {
            var mathResult = promoPriceAlgorithm == PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyVolXGetCurrencyYOff ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyVolXAtCurrencyY ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY ||
                    promoPriceAlgorithm == PromoPriceAlgorithm.CurrencyYOff
                    ? promoTypeNumericValue / (decimal)priceMultiplierDivisor
                    : promoTypeNumericValue;
            return mathResult;
        }


        public int? GetPromoTypeNumericValueIntegerForZValue(
            PromoPriceAlgorithm? promoPriceAlgorithm, decimal? rawPromoTypeNumericValue, int priceMultiplierDivisor)
        {
            // The algorithm and priceMultiplierDivisor are ignored here, so the Z slot only goes
            // through the truncating int conversion.
            var mathResult = rawPromoTypeNumericValue; //this option does not exist right now :-( no need for multiplier

            if (mathResult.HasValue)
            {
                return decimal.ToInt32(mathResult.Value);
            }
            else //mathresult has no value
            {
                return null;
            }

        }

        public decimal? GetPromoTypeNumericValueDecimalForZValue(
            PromoPriceAlgorithm? promoPriceAlgorithm, int? promoTypeNumericValue, int priceMultiplierDivisor)
        {
            // Returns the stored integer widened to decimal, with no scaling.
            var mathResult = (promoTypeNumericValue);//this option does not exist right now :-( no need for multiplier
            return mathResult;
        }

    }
}
