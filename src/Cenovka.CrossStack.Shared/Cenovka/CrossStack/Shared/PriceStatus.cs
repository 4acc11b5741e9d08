using System.Linq;

namespace Cenovka.CrossStack.Shared
{
    public enum PriceStatus
    {
        /// <summary>
        /// Spaced values rank the statuses, with 50 as the most specific promo state.
        /// </summary>
        NotOnPromotion = 0,

        /// <summary>
        /// Price is lower than regular price and matches a promotion (representing a price drop possibly from a band)
        /// NOTE: This related to validity period, so it is used to show that it's on promo and when we can't determine the type of promo
        /// </summary>
        OnPromotion = 10,

        /// <summary>
        /// Promo type is credited against the retail chain as a price drop
        /// NOTE: This related to validity period, so it is used to show that it's on promo and when we can show the type of promo
        /// </summary>
        OnPromotionWithPromoType = 50,
    }

}
