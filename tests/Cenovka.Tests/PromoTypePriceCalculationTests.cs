/*
 * Checks PromoTypePriceCalculation against a regular price of 1000. The cases are one promotion
 * per algorithm, two stacked promotions, a promotion missing its X value, a collected promo price
 * and an undefined algorithm value. The five-argument CalculateBestPromo receives the collected
 * price and one or two promotions, with the remaining slots null. The three-argument form takes an
 * array of promotion types.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.Utils;

namespace Cenovka.Tests;

public class PromoTypePriceCalculationTests
{
    private readonly PromoTypePriceCalculation _calculation = new();

    /// <summary>
    /// A minimal ICF_Price whose fields the tests set directly; RegularPrice fills only the actual
    /// price.
    /// </summary>
    private sealed class CollectedPrice : ICF_Price
    {
        public int? CF_ActualPrice { get; set; }
        public int? CF_RegularPrice { get; set; }
        public bool? CF_RegularPriceIsMissing { get; set; }
        public bool? CF_IsPromoPrice { get; set; }
        public int? CF_PricePerUnit { get; set; }
    }

    private static CollectedPrice RegularPrice(int price) => new() { CF_ActualPrice = price };

    private static PromoTypeValues Promo(PromoPriceAlgorithm algorithm, decimal? x, decimal y) =>
        new() { PromoPriceAlgorithm = algorithm, X = x, Y = y };

    /// <summary>
    /// Each row's expected value is what 1000 becomes under its algorithm. For example, 2400 for 3
    /// units gives 800 each, 300 off 2 units of 2000 gives 850, and 1 free with 4 gives 4000 over 5
    /// units, which is 800.
    /// </summary>
    [Theory]
    [InlineData(PromoPriceAlgorithm.CurrencyYOff, null, 100, 900)]
    [InlineData(PromoPriceAlgorithm.YPercOff, null, 10, 900)]
    [InlineData(PromoPriceAlgorithm.Get100MinusYPercOff, null, 80, 800)]
    [InlineData(PromoPriceAlgorithm.BuyVolXAtCurrencyY, 3, 2400, 800)]
    [InlineData(PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, 2, 300, 850)]
    [InlineData(PromoPriceAlgorithm.BuyVolXGetYPercOff, 2, 20, 800)]
    [InlineData(PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff, 2, 80, 800)]
    [InlineData(PromoPriceAlgorithm.BuyVolXGetVolYFree, 4, 1, 800)]
    [InlineData(PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY, 2, 500, 750)]
    [InlineData(PromoPriceAlgorithm.BuyX_ndItemGetYPercOff, 2, 50, 750)]
    [InlineData(PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff, 2, 50, 750)]
    [InlineData(PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff, 10000, 2000, 800)]
    [InlineData(PromoPriceAlgorithm.BuyCurrencyXGetYPercOff, 100, 20, 800)]
    [InlineData(PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff, 100, 80, 800)]
    public void A_single_promotion_prices_the_regular_price_by_its_algorithm(PromoPriceAlgorithm algorithm, int? x, int y, int expected)
    {
        // The result must keep the undiscounted 1000 as NonPromotedPrice beside the promoted
        // Price.
        var result = _calculation.CalculateBestPromo(RegularPrice(1000), Promo(algorithm, x, y), null, null, false);

        Assert.Equal(PriceStatus.OnPromotionWithPromoType, result.PriceStatus);
        Assert.Equal(expected, result.Price);
        Assert.Equal(1000, result.NonPromotedPrice);
    }

    [Fact]
    public void Stackable_promotions_apply_one_after_another_in_priority_order()
    {
        // 100 off first (priority 100), then 10 % of the remaining 900
        var result = _calculation.CalculateBestPromo(RegularPrice(1000),
            Promo(PromoPriceAlgorithm.YPercOff, null, 10), Promo(PromoPriceAlgorithm.CurrencyYOff, null, 100), null, false);

        Assert.Equal(810, result.Price);
        Assert.Equal(PriceStatus.OnPromotionWithPromoType, result.PriceStatus);
    }

    [Fact]
    public void A_promotion_without_its_values_is_ignored()
    {
        // BuyVolXGetCurrencyYOff needs a unit count in X; with X null the price stays at 1000 and
        // the status is NotOnPromotion.
        var result = _calculation.CalculateBestPromo(RegularPrice(1000), Promo(PromoPriceAlgorithm.BuyVolXGetCurrencyYOff, null, 300), null, null, false);

        Assert.Equal(PriceStatus.NotOnPromotion, result.PriceStatus);
        Assert.Equal(1000, result.Price);
    }

    [Fact]
    public void A_promo_price_below_the_regular_price_is_on_promotion()
    {
        // No promotion types are passed, so the status rests on the collected values alone: a
        // promo-flagged 800 below a regular 1000.
        var task = new CollectedPrice { CF_ActualPrice = 800, CF_RegularPrice = 1000, CF_IsPromoPrice = true };

        var result = _calculation.CalculateBestPromo(task, Array.Empty<PromoTypeValues>(), false);

        Assert.Equal(PriceStatus.OnPromotion, result.PriceStatus);
        Assert.Equal(800, result.Price);
    }

    [Fact]
    public void An_unknown_algorithm_is_refused()
    {
        // 999 is cast outside the enum's declared members, and the calculation must throw rather
        // than return a price.
        var unknown = Promo((PromoPriceAlgorithm)999, 1, 1);

        Assert.Throws<InvalidOperationException>(() => _calculation.CalculateBestPromo(RegularPrice(1000), unknown, null, null, false));
    }
}
