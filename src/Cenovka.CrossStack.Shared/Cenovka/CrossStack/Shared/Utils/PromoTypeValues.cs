/*
 * Holds one promo type's algorithm and its X, Y and Z parameters, and derives two values from
 * them: a fixed priority per algorithm, and whether the parameters suit that algorithm. The
 * setters of the algorithm and the three parameters compare against the current value and, on a
 * change, set _isDirty. IsValid reads _isDirty to decide whether to run RecalculateIsValid. The
 * priority is worked out on its first read and held in _promoPriceAlgorithmPriority.
 */
using System;

namespace Cenovka.CrossStack.Shared.Utils
{
    public class PromoTypeValues
    {
        /// <summary>
        /// Null means the priority has not been computed yet; the getter fills it on its first
        /// successful read.
        /// </summary>
        private int? _promoPriceAlgorithmPriority;
        private PromoPriceAlgorithm? _promoPriceAlgorithm;
        private decimal? _x;
        private decimal? _y;
        private decimal? _z;
        /// <summary>
        /// Starts true, so the first IsValid read computes _isValid instead of returning its
        /// default false.
        /// </summary>
        bool _isDirty = true;

        private bool _isValid;

        /// <summary>
        /// With PromoPriceAlgorithm null or unlisted, the read throws InvalidOperationException
        /// from GetPromoTypePriority and caches nothing.
        /// </summary>
        public int PromoPriceAlgorithmPriority
        {
            get
            {
                if (_promoPriceAlgorithmPriority != null) return _promoPriceAlgorithmPriority.Value;
                _promoPriceAlgorithmPriority = GetPromoTypePriority(PromoPriceAlgorithm);
                return _promoPriceAlgorithmPriority.Value;
            }
        }

        /// <summary>
        /// Maps each of the 14 listed algorithms to a fixed priority from 100 to 230, in steps of
        /// 10 in case order. For example, YPercOff gives 110 and BuyVolXGetVolYFree gives 170. Null
        /// and any other value fall to default and throw.
        /// </summary>
        private static int GetPromoTypePriority(PromoPriceAlgorithm? promoPriceAlgorithm)
        {
            switch (promoPriceAlgorithm)
            {
                case CrossStack.Shared.PromoPriceAlgorithm.CurrencyYOff:
                    return 100;
                case CrossStack.Shared.PromoPriceAlgorithm.YPercOff:
                    return 110;
                case CrossStack.Shared.PromoPriceAlgorithm.Get100MinusYPercOff:
                    return 120;

                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXAtCurrencyY:
                    return 130;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGetCurrencyYOff:
                    return 140;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGetYPercOff:
                    return 150;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff:
                    return 160;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGetVolYFree:
                    return 170;

                case CrossStack.Shared.PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY:
                    return 180;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyX_ndItemGetYPercOff:
                    return 190;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff:
                    return 200;

                case CrossStack.Shared.PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff:
                    return 210;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyCurrencyXGetYPercOff:
                    return 220;
                case CrossStack.Shared.PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff:
                    return 230;

                default:
                    throw new InvalidOperationException($"Value {promoPriceAlgorithm} is out of range");
            }
        }

        /// <summary>
        /// Runs RecalculateIsValid while _isDirty is set; otherwise returns the stored result.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (_isDirty)
                    RecalculateIsValid();

                return _isValid;
            }
        }

        /// <summary>
        /// Lifted comparisons make a null X or Y compare false, so a missing parameter fails. For
        /// example, YPercOff with Y=10 and X null is valid, while BuyVolXAtCurrencyY with X=2 and
        /// Y=0 is not. Z is never checked.
        /// </summary>
        private void RecalculateIsValid()
        {
            switch (PromoPriceAlgorithm)
            {
                // These eleven algorithms need both X and Y above zero.
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGetCurrencyYOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGetVolYFree:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyX_ndItemGetYPercOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGetYPercOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyCurrencyXGetYPercOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXAtCurrencyY:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyVolXGet100MinusYPercOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyX_ndItemGet100MinusYPercOff:
                case CrossStack.Shared.PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff:
                    _isValid = X > 0 && Y > 0;
                    break;

                // These three need only Y above zero; X may be null.
                case CrossStack.Shared.PromoPriceAlgorithm.CurrencyYOff:
                case CrossStack.Shared.PromoPriceAlgorithm.YPercOff:
                case CrossStack.Shared.PromoPriceAlgorithm.Get100MinusYPercOff:
                    _isValid = Y > 0;
                    break;

                // A null algorithm, or any value not listed above, is never valid.
                default:
                    _isValid = false;
                    break;
            }
        }

        public PromoPriceAlgorithm? PromoPriceAlgorithm
        {
            get => _promoPriceAlgorithm;

            set
            {
                // An unchanged value leaves _isDirty alone; nullable equality treats two nulls as
                // equal.
                if (_promoPriceAlgorithm == value)
                    return;

                _promoPriceAlgorithm = value;
                _isDirty = true;
            }
        }

        /// <summary>
        /// The labels and PromoTypeId do not set _isDirty; neither IsValid nor the priority reads
        /// them.
        /// </summary>
        public string ReportingLabel { get; set; }

        public string EntryLabel { get; set; }

        public Guid PromoTypeId { get; set; }

        public decimal? X
        {
            get => _x;
            set
            {
                // Decimal equality treats 5 and 5.00 as equal, so such an assignment returns here
                // and _x keeps its old scale.
                if (_x == value)
                    return;

                _x = value;
                _isDirty = true;
            }
        }

        public decimal? Y
        {
            get => _y;
            set
            {
                if (_y == value)
                    return;

                _y = value;
                _isDirty = true;
            }
        }

        public decimal? Z
        {
            get => _z;
            set
            {
                // Z marks the values dirty like X and Y do, though RecalculateIsValid does not
                // read it.
                if (_z == value)
                    return;

                _z = value;
                _isDirty = true;
            }
        }
    }
}
