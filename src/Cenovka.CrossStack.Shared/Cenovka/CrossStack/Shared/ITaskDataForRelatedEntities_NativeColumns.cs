/*
 * Two parallel contracts for a task's foreign-key Ids: promo types 1 to 3, quality code, package
 * type, country of origin, volume unit, category, searchable catalog item and five custom dropdown
 * codes. The native version types each Id as Guid?, and the Sqlite-serialized version types it as
 * string under the same member name. Moving data between the two means converting every Id. A
 * member added to one interface needs its twin in the other.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
	public interface ITaskDataForRelatedEntities_NativeColumns
    {
		#region ForeignKey Ids
		Guid? CF_PromoType1Id { get; set; }
		Guid? CF_PromoType2Id { get; set; }
		Guid? CF_PromoType3Id { get; set; }

		Guid? CF_QualityCodeId { get; set; }

		Guid? CF_PackageTypeCodeId { get; set; }
		
		Guid? CF_CountryOfOriginCodeId { get; set; }

		Guid? CF_VolumeUnitCodeId { get; set; }

		Guid? CF_CategoryId { get; set; }
        Guid? CF_SearchableCatalogItemId { get; set; }

        #region Custom Collectable Fields
        /// <summary>
        /// Numbered 01 to 05 like the custom free-text fields in ITaskCF_ScalarData.
        /// </summary>
        Guid? CF_CustomCollectableDropdownField01CodeId { get; set; }
        Guid? CF_CustomCollectableDropdownField02CodeId { get; set; }
        Guid? CF_CustomCollectableDropdownField03CodeId { get; set; }
        Guid? CF_CustomCollectableDropdownField04CodeId { get; set; }
        Guid? CF_CustomCollectableDropdownField05CodeId { get; set; }
        #endregion
    }
    #endregion


    /// <summary>
    /// String twin of the interface above. VolumeUnit and CountryOfOrigin appear in a different
    /// order, but members pair by name, not by position.
    /// </summary>
    public interface ITaskDataForRelatedEntities_SqliteSerializedColumns
    {
        #region ForeignKey Ids
        string CF_PromoType1Id { get; set; }
        string CF_PromoType2Id { get; set; }
        string CF_PromoType3Id { get; set; }

        string CF_QualityCodeId { get; set; }

        string CF_PackageTypeCodeId { get; set; }

        string CF_VolumeUnitCodeId { get; set; }

        string CF_CountryOfOriginCodeId { get; set; }

        string CF_CategoryId { get; set; }
        string CF_SearchableCatalogItemId { get; set; }

        #region Custom Collectable Fields
        string CF_CustomCollectableDropdownField01CodeId { get; set; }
        string CF_CustomCollectableDropdownField02CodeId { get; set; }
        string CF_CustomCollectableDropdownField03CodeId { get; set; }
        string CF_CustomCollectableDropdownField04CodeId { get; set; }
        string CF_CustomCollectableDropdownField05CodeId { get; set; }
        #endregion
    }
    #endregion
}
