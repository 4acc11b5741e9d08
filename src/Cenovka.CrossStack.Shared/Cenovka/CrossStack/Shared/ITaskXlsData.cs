/*
 * Task contract for the XLS side. It combines the shared scalar values, last-update, completion
 * and creation data and the native Guid column with decimal calculated values for three promo
 * types.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
    public interface ITaskXlsData : ITaskDataXlsAndDeviceBase, ITaskCF_ScalarData, ITaskCF_LastUpdateData, ITaskCF_CompletionData, ITaskCF_CreationData, ITaskDataBase_NativeColumns
    {
        #region Calculated Decimal Values
        /// <summary>
        /// Decimal counterparts of the int values in ITaskCF_PromoValuesData, with the same
        /// three-per-type layout; ITaskXlsData itself does not inherit that interface.
        /// </summary>
        decimal? CF_PromoType1CalculatedDecimalValue { get; set; }
        decimal? CF_PromoType1CalculatedDecimalValue2 { get; set; }
        decimal? CF_PromoType1CalculatedDecimalValue3 { get; set; }

        decimal? CF_PromoType2CalculatedDecimalValue { get; set; }
        decimal? CF_PromoType2CalculatedDecimalValue2 { get; set; }
        decimal? CF_PromoType2CalculatedDecimalValue3 { get; set; }

        decimal? CF_PromoType3CalculatedDecimalValue { get; set; }
        decimal? CF_PromoType3CalculatedDecimalValue2 { get; set; }
        decimal? CF_PromoType3CalculatedDecimalValue3 { get; set; }
        #endregion
    }
}
