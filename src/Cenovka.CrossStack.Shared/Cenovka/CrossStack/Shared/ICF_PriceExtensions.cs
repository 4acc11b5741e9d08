/*
 * Splits a price record into promo and non-promo parts. A null record gives two nulls. If promo or
 * missing-regular is flagged true, the result is the actual and regular prices. Otherwise only a
 * non-promo value is returned: the actual price, or else the regular one.
 */
namespace Cenovka.CrossStack.Shared
{
    public static class ICF_PriceExtensions
    {
        public static (int? PromoPrice, int? NonPromoPrice) GetPromoNonPromoPrices(this ICF_Price icfPrice)
        {
            if (icfPrice == null) return (null, null);
            if (icfPrice.CF_IsPromoPrice == true) return (icfPrice.CF_ActualPrice, icfPrice.CF_RegularPrice);
            if (icfPrice.CF_RegularPriceIsMissing == true) return (icfPrice.CF_ActualPrice, icfPrice.CF_RegularPrice);
            return (null, icfPrice.CF_ActualPrice ?? icfPrice.CF_RegularPrice);
        }
    }
}
