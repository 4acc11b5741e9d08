using System;

namespace Cenovka.CrossStack.Shared
{
    /// <summary>
    /// The order of the values follows the order proposed in the UI rather than alphabetical
    /// </summary>
    public enum PromoPriceAlgorithm
    {
        /// <summary>
        /// Values are explicit and spaced by five, so the order can follow the UI. Keep existing
        /// numbers unchanged.
        /// </summary>
        None = 0,                                               // no value -> no calculation
        BuyVolXGetCurrencyYOff = 5,
        BuyVolXGetVolYFree = 10,
        CurrencyYOff = 15,
        BuyX_ndItemAtCurrencyY =  20,
        BuyX_ndItemGetYPercOff = 25,

        BuyCurrencyXGetCurrencyYOff = 30,
        /// <summary>
        /// Obsolete members keep their numbers, so 35 and 40 must not be reused.
        /// </summary>
        [Obsolete("DO NOT USE - Use 'BuyCurrencyXGetCurrencyYOff'")]
        GreenDotItem_BuyCurrencyXGetYPercOff = 35,

        [Obsolete("DO NOT USE - Use 'BuyVolXGetVolYFree'")]
        BuyX_ndItemGetYFree = 40,
        BuyVolXGetYPercOff = 45,

        BuyCurrencyXGetYPercOff = 50,
        YPercOff = 55,
        BuyVolXAtCurrencyY = 60,
        Get100MinusYPercOff = 65,
        BuyVolXGet100MinusYPercOff = 70,
        BuyX_ndItemGet100MinusYPercOff = 75,
        BuyCurrencyXGet100MinusYPercOff = 80,

    }
}
