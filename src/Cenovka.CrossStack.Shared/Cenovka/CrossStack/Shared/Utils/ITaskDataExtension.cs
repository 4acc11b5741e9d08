/*
 * Resets the collected fields of a task record to null in one call, except the description, which
 * is kept when the record is flagged as created by the auditor app.
 */
using Cenovka.CrossStack.Shared;


namespace Cenovka.CrossStack.Shared.Utils
{
    public static class ITaskDataExtension
    {
        /// <summary>
        /// Works only through the ITaskData setters, so members not assigned here keep their
        /// values. A null record throws NullReferenceException at the first assignment.
        /// </summary>
        public static void ClearData(this ITaskData taskData)
        {
            taskData.CF_ActualPrice = null;
            taskData.CF_RegularPrice = null;
            taskData.CF_RegularPriceIsMissing = null;
            taskData.CF_PromoNote = null;
            taskData.CF_IsSubstitute = null;
            // The flag is nullable, so both false and null count as not created by the auditor app
            // and clear the description; only an explicit true keeps it.
            if (taskData.CF_IsCreatedByAuditorApp != true)
            {
                taskData.CF_Description = null; // We want to keep the custom description made by the auditor
            }
            taskData.CF_CountryOfOrigin = null;
            taskData.CF_Manufacturer = null;
            taskData.CF_NoOfLinearMetersOfShelf = null;
            taskData.CF_NoOfFacings = null;
            taskData.CF_ShelfNo = null;
            taskData.CF_RegalNo = null;
            taskData.CF_Size = null;
            taskData.CF_SizeUnit = null;
            taskData.CF_Volume = null;
            taskData.CF_VolumeUnit = null;
            taskData.CF_Width = null;
            taskData.CF_Height = null;
            taskData.CF_Length = null;
            taskData.CF_Calibre = null;
            taskData.CF_CalibreFreeText = null;
            taskData.CF_Colour = null;
            taskData.CF_Flavour = null;
            taskData.CF_PackageType = null;
            taskData.CF_Note = null;
            taskData.CF_EAN = null;
            taskData.CF_IsPromoMaterialAvailableAtPOS = null;
            // CF_IsPromoPrice and CF_RegularPriceIsMissing are both cleared, so
            // GetPromoNonPromoPrices on a cleared record returns no prices at all.
            taskData.CF_IsPromoPrice = null;
            taskData.CF_SmallChangesInProduct = null;

            taskData.CF_CategoryOtherText = null;
            taskData.CF_PromoTypeFreeText = null;
            taskData.CF_PromoType1NumericValue = null;
            taskData.CF_PromoType1NumericValue2 = null;
            taskData.CF_PromoType1NumericValue3 = null;
            taskData.CF_PromoType2NumericValue = null;
            taskData.CF_PromoType2NumericValue2 = null;
            taskData.CF_PromoType2NumericValue3 = null;
            taskData.CF_PromoType3NumericValue = null;
            taskData.CF_PromoType3NumericValue2 = null;
            taskData.CF_PromoType3NumericValue3 = null;

            taskData.CF_IsPresent = null;



            // Only the stored file names are cleared; this code does nothing with any image files
            // those names refer to.
            taskData.CF_MandatoryImageFileName = null;
            taskData.CF_ImageFileName01 = null;
            taskData.CF_ImageFileName02 = null;
            taskData.CF_ImageFileName03 = null;
            taskData.CF_ImageFileName04 = null;
            taskData.CF_ImageFileName05 = null;
            taskData.CF_ImageFileName06 = null;
            taskData.CF_ImageFileName07 = null;
            taskData.CF_ImageFileName08 = null;
            taskData.CF_ImageFileName09 = null;
            taskData.CF_ImageFileName10 = null;

            taskData.CF_CustomCollectableFreeTextField01 = null;
            taskData.CF_CustomCollectableFreeTextField02 = null;
            taskData.CF_CustomCollectableFreeTextField03 = null;
            taskData.CF_CustomCollectableFreeTextField04 = null;
            taskData.CF_CustomCollectableFreeTextField05 = null;

            taskData.CF_PricePerUnit = null;
            taskData.CF_TaskCollectionNumber = null;
        }
    }
}
