/*
 * Request body for building a set of test baskets, made only of string settings. It holds the
 * project, group and auditor names, one basket type name per collection variant, a wave value per
 * variant, and store, promo, facing, country, package, quality and unit names. No attribute
 * constrains any property and none has an initializer, so each starts as null, and any of them can
 * arrive null or empty.
 */
namespace Cenovka.CrossStack.Shared.TestDTO
{
    public class CreateTestBasketsRequestDto
    {
        /// <summary>
        /// Names for the group, the four projects and the auditor; the Lanmerio, Horeca and Midano
        /// project names share their prefix with a basket type and a wave property below.
        /// </summary>
        public string GroupName { get; set; }
        public string GeneralProjectName { get; set; }
        public string MidanoProjectName { get; set; }
        public string HorecaProjectName { get; set; }
        public string LanmerioProjectName { get; set; }
        public string AuditorName { get; set; }

        public string LanmerioBasketType { get; set; }

        public string HorecaBasketType { get; set; }

        public string MidanoBasketType { get; set; }

        /// <summary>
        /// One basket type per collection variant; each has a matching property with the _Wave
        /// suffix further down.
        /// </summary>
        public string AllFieldsCollectionBasketType { get; set; }
        public string ActualIfRegularIsMissing { get; set; }
        public string CollectPriceAndPromoPrice { get; set; }

        public string CollectPriceAndRegularPrice { get; set; }
        public string CollectCategory { get; set; }
        public string CollectCategoryL3Hierarchy { get; set; }
        public string CollectCategoryL3HierarchyForAllTasks { get; set; }
        public string CollectCategoryAndCategoryL3Hierarchy { get; set; }
        public string CollectVolumePriceAndPromoPrice { get; set; }
        public string CollectFacingTypeRequirePicture { get; set; }
        public string CollectFacingTypeFreeItem { get; set; }
        public string CollectFacingType { get; set; }
        public string CollectSearchableCatalogItems { get; set; }

        /// <summary>
        /// The store name and three numbered promo type names, as separate properties rather than a
        /// list.
        /// </summary>
        public string StoreName { get; set; }
        public string PromoType1 { get; set; }
        public string PromoType2 { get; set; }
        public string PromoType3 { get; set; }

        /// <summary>
        /// Wave values that match the basket type properties above by name, for example
        /// Lanmerio_Wave with LanmerioBasketType and AllFields_Wave with
        /// AllFieldsCollectionBasketType.
        /// </summary>
        public string AllFields_Wave { get; set; }
        public string Lanmerio_Wave { get; set; }
        public string Horeca_Wave { get; set; }
        public string Midano_Wave { get; set; }
        public string ActualIfRegularIsMissing_Wave { get; set; }
        public string CollectPriceAndPromoPrice_Wave { get; set; }
        public string CollectPriceAndRegularPrice_Wave { get; set; }
        public string CollectVolumePriceAndPromoPrice_Wave { get; set; }
        public string CollectFacingType_Wave { get; set; }
        public string CollectSearchableCatalogItems_Wave { get; set; }
        public string CollectFacingTypeRequirePicture_Wave { get; set; }
        public string CollectFacingTypeFreeItem_Wave { get; set; }
        public string CollectCategory_Wave { get; set; }
        public string CollectCategoryL3Hierarchy_Wave { get; set; }
        public string CollectCategoryL3HierarchyForAllTasks_Wave { get; set; }
        public string CollectCategoryAndCategoryL3Hierarchy_Wave { get; set; }

        /// <summary>
        /// Four numbered facing types and, below, four facing locations, as separate properties, so
        /// a fifth needs a new property.
        /// </summary>
        public string FacingType1 { get; set; }
        public string FacingType2 { get; set; }
        public string FacingType3 { get; set; }
        public string FacingType4 { get; set; }

        public string FacingLocation1 { get; set; }
        public string FacingLocation2 { get; set; }
        public string FacingLocation3 { get; set; }
        public string FacingLocation4 { get; set; }
        /// <summary>
        /// Single names for country, package type and quality code, then four numbered unit names.
        /// </summary>
        public string CountryName { get; set; }
        public string PackageTypeName { get; set; }
        public string QualityCodeName { get; set; }
        public string Unit1Name { get; set; }
        public string Unit2Name { get; set; }
        public string Unit3Name { get; set; }
        public string Unit4Name { get; set; }
    }
}
