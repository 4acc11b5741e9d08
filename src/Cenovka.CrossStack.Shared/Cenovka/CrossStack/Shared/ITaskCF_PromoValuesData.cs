/*
 * Declares nullable integer values for promo types 1 to 3, three per type: the first has no
 * suffix, then 2 and 3. IPromoAlgorithmUtilities declares conversions between such integers and
 * decimals.
 */
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared
{
    public interface ITaskCF_PromoValuesData
    {
        #region Numeric Values
        int? CF_PromoType1NumericValue { get; set; }
        int? CF_PromoType1NumericValue2 { get; set; }
        int? CF_PromoType1NumericValue3 { get; set; }

        int? CF_PromoType2NumericValue { get; set; }
        int? CF_PromoType2NumericValue2 { get; set; }
        int? CF_PromoType2NumericValue3 { get; set; }

        int? CF_PromoType3NumericValue { get; set; }
        int? CF_PromoType3NumericValue2 { get; set; }
        int? CF_PromoType3NumericValue3 { get; set; }
        #endregion
    }
}
