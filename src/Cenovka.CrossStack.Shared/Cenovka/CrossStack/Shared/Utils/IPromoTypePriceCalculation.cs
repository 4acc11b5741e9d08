namespace Cenovka.CrossStack.Shared.Utils
{
    /// <summary>
    /// Interface used to crate a promo type calculator
    /// instance via factory pattern.
    /// </summary>
    public interface IPromoTypePriceCalculation
    {
        /// <summary>
        /// Calculate which promo type gives the best price for given task.
        /// </summary>
        /// <param name="task">Task with prices except promo prices.</param>
        /// <param name="promo1Values">Deserialized promotype 1 CalatalogItem values.</param>
        /// <param name="promo2Values">Deserialized promotype 2 CalatalogItem values.</param>
        /// <param name="promo3Values">Deserialized promotype 3 CalatalogItem values.</param>
        /// <param name="alwaysCalculatePromoPriceBasedOnActualPrice">Calculate promo price based
        /// on actual promo values instead of adjusting already recorded promo price.</param>
        PromoTypePriceCalculationResult CalculateBestPromo(ICF_Price task, PromoTypeValues promo1Values, PromoTypeValues promo2Values, PromoTypeValues promo3Values, bool alwaysCalculatePromoPriceBasedOnActualPrice);
    }
}
