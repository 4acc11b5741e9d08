/*
 * Price calculation outcome: a price status and four decimal prices, each nullable, so an
 * uncalculated value stays null.
 */
namespace Cenovka.CrossStack.Shared.Utils
{
    public class PromoTypePriceCalculationResult
    {
        public PriceStatus? PriceStatus { get; set; }
        public decimal? Price { get; set; }
        public decimal? CalculatedPrice { get; set; }
        public decimal? PromotedPrice { get; set; }
        public decimal? NonPromotedPrice { get; set; }
    }
}
