/*
 * Promo-type dropdown item with nullable requirement flags, an optional algorithm value, and an
 * empty event-args type for promo-type focus.
 */
using System;

namespace Cenovka.ViewModels
{
    public class PromoTypeViewModel : DropdownViewModelBase
    {
        public bool? MandatoryRequiredNumericValues { get; set; }
        public bool? RequiresNumericField { get; set; }
        public bool? RequiresNumericField2 { get; set; }
        public bool? RequiresNumericField3 { get; set; }
        public bool IsPromoPriceAlgorithmUsed { get; set; }
        public bool IsHidden { get; set; }
        public int? PromoPriceAlgorithmValue { get; set; }
    }

    public class PromoTypeFocusedEventArgs : EventArgs
    {
    }
}
