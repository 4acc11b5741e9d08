namespace Cenovka.CrossStack.Shared
{
    /// <summary>
    /// Value specifying to which price type the Price/Unit check was applied and set against (used for single fetch validation)
    /// </summary>
    public enum PricePerUnitCheckAppliedTo
    {
        /// <summary>
        /// ActualPrice is 0 and so is the default when no value is set.
        /// </summary>
        ActualPrice = 0,

        NonPromotedPrice = 5,
        ActualOrNonPromotedPrice = 10,
    }
}
