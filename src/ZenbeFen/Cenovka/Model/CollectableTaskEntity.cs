/*
 * Defines the row type that sqlite-net maps to a local table of collectable tasks, plus a factory
 * that builds one row from a CollectableTaskDto. Plain scalar properties map straight to columns.
 * Each DateTime? or DateTimeOffset? property is instead backed by a string column with a
 * Serialized prefix. The typed twin of that column is marked [SQLite.Ignore], formats through
 * ToSortableString when set and parses with the invariant culture when read. FromDTO copies DTO
 * values field by field, turning identifier values into text with ToString and sending dates
 * through the typed setters so the string columns get filled. The attributes on the properties
 * (primary key, max lengths, named indexes) shape the table that sqlite-net creates from this
 * class.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;
using System.Globalization;

using dalvetec.shared.xapps;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.Model
{
	/// <summary>
	/// SQLite model for representing DTO.CollectableTaskDto
	/// 
	/// See: CrossStackShared\Shared\DTO\CollectableTaskDto.cs
	/// 
	/// </summary>
	public class CollectableTaskEntity
		: IWasChangedSinceLastUpload, ISqliteSerializedTaskData
	{
		#region "Shared SQLite task entity creation/update/setting timestamps logic"		
		public const string LocalGeneratedIdPrefix = "lgid:"; // Must be "LgId:{Guid}" but that doesn't match entity field name requirements ^[a-z0-9\-\.]{1,20}$ Only lowercase, digits, dash and dot allowed.

		/// <summary>
		/// Text primary key, which sqlite-net needs to find a row for updates and deletes; FromDTO
		/// fills it from the DTO Id through ToString, and the 50 in MaxLength only sets the
		/// declared column size, which SQLite itself does not enforce.
		/// </summary>
		[SQLite.PrimaryKey]
		[SQLite.MaxLength(50)]
		public string Id { get; set; } = null;

		/// <summary>
		/// The named index lets queries that pick out the tasks of one batch avoid a full table
		/// scan; FromDTO fills the value from the DTO's AuditorBatchId through ToString.
		/// </summary>
		[SQLite.MaxLength(50)]
		[SQLite.Indexed(Name = "IX_CollectableTaskEntity_BatchId")]
		public string AuditorBatchId { get; set; } = null;
		#endregion

		#region "Generated code from ITaskCF_ScalarData."
//	partial ITaskCF_ScalarData
//	------------------------------------
		[SQLite.MaxLength(255)]
		public string SkuDescription { get; set; }
		[SQLite.MaxLength(50)]
		public string SkuPrimaryEan { get; set; }
		/// <summary>
		/// Further EAN codes are held together in one long text column; how they are separated
		/// inside the string is not set here, and the 1024 limit only declares the column size.
		/// </summary>
		[SQLite.MaxLength(1024)]
		public string SkuOtherEans { get; set; }
		[SQLite.MaxLength(20)]
		public string SkuUnit { get; set; }
		[SQLite.MaxLength(255)]
		public string SkuSupplierName { get; set; }
		[SQLite.MaxLength(1024)]
		public string SkuNote { get; set; }
		/// <summary>
		/// Prices are nullable integers, so a missing price is stored as NULL and stays apart from
		/// a real price of 0. FromDTO fills SkuActualPrice and SkuRegularPrice from the DTO's
		/// CF_ActualPrice and CF_RegularPrice, not from Sku-named DTO fields.
		/// </summary>
		public int? SkuExpectedPrice { get; set; }
		public int? SkuActualPrice { get; set; }
		public int? SkuRegularPrice { get; set; }
		public int? MinimumPromotedPrice { get; set; }
		public int? MaximumPromotedPrice { get; set; }
		public int? MinimumNonPromotedPrice { get; set; }
		public int? MaximumNonPromotedPrice { get; set; }
		/// <summary>
		/// Overall lower and upper bounds beside the promoted and non-promoted pairs above; FromDTO
		/// copies all six one to one, and nothing in this class checks that a minimum is at or
		/// below its maximum.
		/// </summary>
		public int? MinimumPrice { get; set; }
		public int? MaximumPrice { get; set; }
		/// <summary>
		/// Nullable double, so fractional volumes fit; no unit is stored with it, while CF_Volume
		/// further down has its own CF_VolumeUnit.
		/// </summary>
		public double? SkuVolume { get; set; }

		// SQLite Property
		[SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
		public string SerializedCF_ActualPriceValidFrom { get; set; }
		/// <summary>
		/// Typed view of the string column above; [SQLite.Ignore] keeps sqlite-net from making a
		/// column for it. The getter parses the string again on every read and returns null for
		/// null, empty or whitespace text. DateTime.Parse throws FormatException when stored text
		/// cannot be read as a date, so a bad value fails on access, not when the row loads.
		/// </summary>
		[SQLite.Ignore]public DateTime? CF_ActualPriceValidFrom
		{
			get
			{
				if (string.IsNullOrWhiteSpace(SerializedCF_ActualPriceValidFrom))
					return null;
				else
					return DateTime.Parse(SerializedCF_ActualPriceValidFrom, CultureInfo.InvariantCulture);
			}
			// Nothing is cached: after a set, the next get parses the stored text again, so the
			// value read back is whatever survives the round trip through the text form.
			set => SerializedCF_ActualPriceValidFrom = value.ToSortableString(); // Only serialized.
		}
		// SQLite Property
		[SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
		public string SerializedCF_ActualPriceValidTo { get; set; }
		/// <summary>
		/// Same string-backed pattern as CF_ActualPriceValidFrom; the two form a from/to pair, and
		/// nothing here checks that the start lies before the end.
		/// </summary>
		[SQLite.Ignore]public DateTime? CF_ActualPriceValidTo
		{
			get
			{
				if (string.IsNullOrWhiteSpace(SerializedCF_ActualPriceValidTo))
					return null;
				else
					return DateTime.Parse(SerializedCF_ActualPriceValidTo, CultureInfo.InvariantCulture);
			}
			set => SerializedCF_ActualPriceValidTo = value.ToSortableString(); // Only serialized.
		}
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_PromoType1ValidFrom { get; set; }
        /// <summary>
        /// The three promo types each get a from/to pair built the same way; FromDTO assigns each
        /// DTO date through these setters, and that is what fills the Serialized columns.
        /// </summary>
        [SQLite.Ignore]
        public DateTime? CF_PromoType1ValidFrom
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedCF_PromoType1ValidFrom))
                    return null;
                else
                    return DateTime.Parse(SerializedCF_PromoType1ValidFrom, CultureInfo.InvariantCulture);
            }
            set => SerializedCF_PromoType1ValidFrom = value.ToSortableString(); // Only serialized.
        }
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_PromoType1ValidTo { get; set; }
        /// <summary>
        /// End of the first promo pair; an empty or whitespace stored string reads back as null,
        /// just like a start date that was never set.
        /// </summary>
        [SQLite.Ignore]
        public DateTime? CF_PromoType1ValidTo
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedCF_PromoType1ValidTo))
                    return null;
                else
                    return DateTime.Parse(SerializedCF_PromoType1ValidTo, CultureInfo.InvariantCulture);
            }
            set => SerializedCF_PromoType1ValidTo = value.ToSortableString(); // Only serialized.
        }
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_PromoType2ValidFrom { get; set; }
        [SQLite.Ignore]
        public DateTime? CF_PromoType2ValidFrom
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedCF_PromoType2ValidFrom))
                    return null;
                else
                    return DateTime.Parse(SerializedCF_PromoType2ValidFrom, CultureInfo.InvariantCulture);
            }
            set => SerializedCF_PromoType2ValidFrom = value.ToSortableString(); // Only serialized.
        }
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_PromoType2ValidTo { get; set; }
        [SQLite.Ignore]
        public DateTime? CF_PromoType2ValidTo
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedCF_PromoType2ValidTo))
                    return null;
                else
                    return DateTime.Parse(SerializedCF_PromoType2ValidTo, CultureInfo.InvariantCulture);
            }
            set => SerializedCF_PromoType2ValidTo = value.ToSortableString(); // Only serialized.
        }
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_PromoType3ValidFrom { get; set; }
        /// <summary>
        /// Third promo type's start date, same pattern; its end date follows directly below.
        /// </summary>
        [SQLite.Ignore]
        public DateTime? CF_PromoType3ValidFrom
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedCF_PromoType3ValidFrom))
                    return null;
                else
                    return DateTime.Parse(SerializedCF_PromoType3ValidFrom, CultureInfo.InvariantCulture);
            }
            set => SerializedCF_PromoType3ValidFrom = value.ToSortableString(); // Only serialized.
        }
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_PromoType3ValidTo { get; set; }
        [SQLite.Ignore]
        public DateTime? CF_PromoType3ValidTo
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SerializedCF_PromoType3ValidTo))
                    return null;
                else
                    return DateTime.Parse(SerializedCF_PromoType3ValidTo, CultureInfo.InvariantCulture);
            }
            set => SerializedCF_PromoType3ValidTo = value.ToSortableString(); // Only serialized.
        }
        //	partial ITaskCF_CompletionData
        //	------------------------------------
        // SQLite Property
        [SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
		public string SerializedCompletedAt { get; set; }
		/// <summary>
		/// Unlike the price and promo dates above, the completion time is a DateTimeOffset?.
		/// DateTimeOffset.Parse keeps an offset written in the stored text and assumes the local
		/// offset when there is none, so text without an offset reads back in the device's time
		/// zone.
		/// </summary>
		[SQLite.Ignore]public DateTimeOffset? CF_CompletedAt
		{
			get 
			{
				if (string.IsNullOrWhiteSpace(SerializedCompletedAt))
					return null;
				else
					return DateTimeOffset.Parse(SerializedCompletedAt, CultureInfo.InvariantCulture);
			}
			set => SerializedCompletedAt = value.ToSortableString(); // Only serialized.
		}

		//  partial ICommonTaskData
		//	------------------------------------
		// SQLite Property
		[SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
		public string SerializedServerDataOrDefinitionLastUpdatedAt { get; set; }
		/// <summary>
		/// Server-side time of the last data or definition change, paired with
		/// ServerTimestampDataOrDefinitionLastUpdatedBy further down; FromDTO copies both from the
		/// DTO, and they are kept apart from the CF_LastUpdated columns that follow.
		/// </summary>
		[SQLite.Ignore]public DateTimeOffset? ServerTimestampDataOrDefinitionLastUpdatedAt
		{
			get 
			{
				if (string.IsNullOrWhiteSpace(SerializedServerDataOrDefinitionLastUpdatedAt))
					return null;
				else
					return DateTimeOffset.Parse(SerializedServerDataOrDefinitionLastUpdatedAt, CultureInfo.InvariantCulture);
			}
			set => SerializedServerDataOrDefinitionLastUpdatedAt = value.ToSortableString(); // Only serialized.
		}
		// SQLite Property
		[SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
        public string SerializedCF_LastUpdatedAt { get; set; }
		/// <summary>
		/// Last-update and creation times use the same Serialized string pattern as the completion
		/// time; each has a matching By column further down.
		/// </summary>
		[SQLite.Ignore]public DateTimeOffset? CF_LastUpdatedAt
		{
			get
			{
				if (string.IsNullOrWhiteSpace(SerializedCF_LastUpdatedAt))
					return null;
				else
					return DateTimeOffset.Parse(SerializedCF_LastUpdatedAt, CultureInfo.InvariantCulture);
			}
			set => SerializedCF_LastUpdatedAt = value.ToSortableString(); // Only serialized.
		}

		// SQLite Property
		[SQLite.MaxLength(50)] // Die kleinste gefundene Property.GetCustomAttribute<SQLite.MaxLengthAttribute>().Value ist 50.
		public string SerializedCF_CreatedAt { get; set; }
		[SQLite.Ignore]public DateTimeOffset? CF_CreatedAt
		{
			get 
			{
				if (string.IsNullOrWhiteSpace(SerializedCF_CreatedAt))
					return null;
				else
					return DateTimeOffset.Parse(SerializedCF_CreatedAt, CultureInfo.InvariantCulture);
			}
			set => SerializedCF_CreatedAt = value.ToSortableString(); // Only serialized.
		}
		/// <summary>
		/// Plain string user columns paired with the timestamp properties above (CompletedBy with
		/// CF_CompletedAt and so on), copied from the DTO with no conversion.
		/// </summary>
		[SQLite.MaxLength(50)]
		public string CF_CompletedBy { get; set; }
		[SQLite.MaxLength(50)] 
		public string ServerTimestampDataOrDefinitionLastUpdatedBy { get; set; }
		[SQLite.MaxLength(50)]
		public string CF_LastUpdatedBy { get; set; }
		[SQLite.MaxLength(50)]
		public string CF_CreatedBy { get; set; }
        /// <summary>
        /// Declared shorter than the other By columns; FromDTO copies it straight from the DTO.
        /// </summary>
        [SQLite.MaxLength(30)]
        public string CF_CompletedByApplicationVersion { get; set; }
        //	partial ITaskDataBaseWithAdditionalFields
        //	-----------------------------------------
        public bool WasChangedSinceLastUpload { get; set; }

		/// <summary>
		/// Category names at three levels plus the id of the third level. FromDTO converts only
		/// L3CategoryId with ToString and copies the three names as they are.
		/// </summary>
		[SQLite.MaxLength(255)]
		public string SkuCategoryL3 { get; set; }
		[SQLite.MaxLength(50)]
		public string L3CategoryId { get; set; }
		[SQLite.MaxLength(255)]
		public string SkuCategoryL2 { get; set; }
		[SQLite.MaxLength(255)]
		public string SkuCategoryL1 { get; set; }
		/// <summary>
		/// Nullable position within the batch, copied from the DTO; its own named index serves
		/// reads that order or filter by it.
		/// </summary>
		[SQLite.Indexed(Name = "IX_CollectableTaskEntity_BatchInsertOrderIndex")]
		public int? BatchInsertOrderIndex { get; set; }

		/// <summary>
		/// A nullable flag has three states: null when nothing is recorded, besides true and false.
		/// FromDTO passes the DTO value through, so null stays null.
		/// </summary>
		public bool? CF_WasSkipped { get; set; }

		public int? CF_TaskCollectionNumber { get; set; }

        #endregion "Generated code from ITaskCF_ScalarData."


        #region "from dbo.CollectableTaskData.List columns description (+sku&category)"
        /// <summary>
        /// FromDTO writes the DTO's CF_ActualPrice both here and into SkuActualPrice, so right
        /// after import the two hold the same value; nothing in this class keeps them equal once
        /// one of them changes.
        /// </summary>
        public int? CF_ActualPrice { get; set; }

		public bool? CF_IsPromoPrice { get; set; }

		public bool? CF_SmallChangesInProduct { get; set; }

		/// <summary>
		/// Mirrored into SkuRegularPrice by FromDTO in the same way as CF_ActualPrice.
		/// </summary>
		public int? CF_RegularPrice { get; set; }

		/// <summary>
		/// Separate flag next to CF_RegularPrice, so a missing regular price can be recorded
		/// explicitly and not only through a null price.
		/// </summary>
		public bool? CF_RegularPriceIsMissing { get; set; }

		[SQLite.MaxLength(1024)]
		public string CF_PromoNote { get; set; }

		/// <summary>
		/// Promo type ids are stored as text; FromDTO converts each DTO value with ToString.
		/// </summary>
		[SQLite.MaxLength(50)]
		public string CF_PromoType1Id { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_PromoType2Id { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_PromoType3Id { get; set; }

		/// <summary>
		/// Each of the three promo types carries up to three nullable integers; this class gives
		/// them no meaning, and FromDTO copies all nine one to one.
		/// </summary>
		public int? CF_PromoType1NumericValue { get; set; }

		public int? CF_PromoType1NumericValue2 { get; set; }

		public int? CF_PromoType1NumericValue3 { get; set; }

		public int? CF_PromoType2NumericValue { get; set; }

		public int? CF_PromoType2NumericValue2 { get; set; }

		public int? CF_PromoType2NumericValue3 { get; set; }

		public int? CF_PromoType3NumericValue { get; set; }

		public int? CF_PromoType3NumericValue2 { get; set; }

		public int? CF_PromoType3NumericValue3 { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_Description { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_PromoTypeFreeText { get; set; }

		/// <summary>
		/// Country of origin is kept twice, as free text and as a code id; FromDTO copies both, the
		/// code id through ToString.
		/// </summary>
		[SQLite.MaxLength(50)]
		public string CF_CountryOfOrigin { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_CountryOfOriginCodeId { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_CategoryOtherText { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_CategoryId { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_Manufacturer { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_EAN { get; set; }

		/// <summary>
		/// Shelf measures: the length in linear metres is a double so it can hold fractions, while
		/// facings, shelf and regal numbers are nullable integers.
		/// </summary>
		public double? CF_NoOfLinearMetersOfShelf { get; set; }

		public int? CF_NoOfFacings { get; set; }

		public int? CF_ShelfNo { get; set; }

		public int? CF_RegalNo { get; set; }

		/// <summary>
		/// Size and volume each pair a nullable number with a unit string. Volume also has
		/// CF_VolumeUnitCodeId below, and FromDTO copies both unit forms independently.
		/// </summary>
		public double? CF_Size { get; set; }

		[SQLite.MaxLength(20)]
		public string CF_SizeUnit { get; set; }

		public double? CF_Volume { get; set; }

		[SQLite.MaxLength(20)]
		public string CF_VolumeUnit { get; set; }

		public double? CF_Width { get; set; }

		public double? CF_Height { get; set; }

		public double? CF_Length { get; set; }

		public double? CF_Calibre { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_CalibreFreeText { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_Colour { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_Flavour { get; set; }

		/// <summary>
		/// Package type likewise has a text column and a code-id column.
		/// </summary>
		[SQLite.MaxLength(50)]
		public string CF_PackageType { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_PackageTypeCodeId { get; set; }

		[SQLite.MaxLength(50)]
		public string CF_VolumeUnitCodeId { get; set; }

		/// <summary>
		/// Code ids come from the DTO through ToString, like the other id columns.
		/// </summary>
		[SQLite.MaxLength(50)]
		public string CF_QualityCodeId { get; set; }

		[SQLite.MaxLength(1024)]
		public string CF_Note { get; set; }

		public bool? CF_IsPromoMaterialAvailableAtPOS { get; set; }

		/// <summary>
		/// Two nullable flags copied from the DTO; the task id in CF_CreatedByAuditorAppTaskGuid
		/// below is filled through ToString.
		/// </summary>
		public bool? CF_IsCreatedByAuditorApp { get; set; }

		public bool? CF_IsSubstitute { get; set; }

		/// <summary>
		/// Unlike most string columns here, this one has no MaxLength attribute, so sqlite-net uses
		/// its default for string columns.
		/// </summary>
		public string CF_CreatedByAuditorAppTaskGuid { get; set; }

		/// <summary>
		/// Ten fixed image slots of up to 100 characters each; FromDTO copies all ten, so an image
		/// is tracked by its slot number within the row and not in a separate table.
		/// </summary>
		[SQLite.MaxLength(100)]
		public string CF_ImageFileName01 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName02 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName03 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName04 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName05 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName06 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName07 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName08 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName09 { get; set; }

		[SQLite.MaxLength(100)]
		public string CF_ImageFileName10 { get; set; }

		/// <summary>
		/// Of the four mandatory-image columns, FromDTO fills only the file name. The taken-at,
		/// taken-by and device-installation columns keep their default null on an entity built
		/// there. CF_MandatoryImageTakenAt is a plain string, not one of the Serialized date pairs,
		/// so it gets no parsing.
		/// </summary>
		public string CF_MandatoryImageFileName { get; set; }

		public string CF_MandatoryImageTakenAt { get; set; }

		public string CF_MandatoryImageTakenBy { get; set; }

		public string CF_MandatoryImageDeviceInstallationId { get; set; }

		/// <summary>
		/// Nullable switch copied from the DTO, alongside the mandatory image columns.
		/// </summary>
		public bool? TakeMandatoryImage { get; set; }

		/// <summary>
		/// Presence flag, nullable like the other CF flags, so an unanswered value stays null.
		/// </summary>
		public bool? CF_IsPresent { get; set; }

		/// <summary>
		/// Text copy of the DTO's catalog item id, made with ToString in FromDTO.
		/// </summary>
		public string CF_SearchableCatalogItemId { get; set; }

		/// <summary>
		/// Five dropdown slots store code ids as text with no length attribute, while the five
		/// free-text slots below are capped at 255. FromDTO copies all ten, the code ids through
		/// ToString.
		/// </summary>
		public string CF_CustomCollectableDropdownField01CodeId { get; set; }

		public string CF_CustomCollectableDropdownField02CodeId { get; set; }

		public string CF_CustomCollectableDropdownField03CodeId { get; set; }

		public string CF_CustomCollectableDropdownField04CodeId { get; set; }

		public string CF_CustomCollectableDropdownField05CodeId { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_CustomCollectableFreeTextField01 { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_CustomCollectableFreeTextField02 { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_CustomCollectableFreeTextField03 { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_CustomCollectableFreeTextField04 { get; set; }

		[SQLite.MaxLength(255)]
		public string CF_CustomCollectableFreeTextField05 { get; set; }

		/// <summary>
		/// Nullable integer copied straight from the DTO, like the other prices in this region.
		/// </summary>
		public int? CF_PricePerUnit { get; set; }
		#endregion "dbo.CollectableTaskData.List columns description (+sku&category)"

		#region "ISqlite SerializedColumns interfaces"
		// ITaskDataBase_SqliteSerializedColumns
		// partial ITaskCF_ScalarData
		// ------------------------------------
		// none
		// partial ITaskCF_LastUpdateData
		// ------------------------------------
		// none
		// partial ITaskCF_CompletionData
		// ------------------------------------
        // none
		// partial ICommonTaskData
		// ------------------------------------    
		//   none

		// Interface ITaskDataForRelatedEntities_SqliteSerializedColumns
        // partial data structure explicitly incorporating all database relationships
        // ------------------------------------
		// none

        // Interface ITaskDataXlsAndDeviceBase
        // definition of task data based on Excel columns & supporting columns for device-side sync discarding device changes on data conflict
        // --------
        // none

		/// <summary>
		/// Call this on device in the Sqlite Layer (XamarinAppPhone, XamarinAppTablet, XamarinAppDevice)
		/// </summary>
		/// <param name="dto"></param>
		/// <returns></returns>
		public static CollectableTaskEntity FromDTO(CollectableTaskDto dto)
		{
			// Builds a new entity with an object initializer, and a null dto throws
			// NullReferenceException at the first member read. Dates pass through the typed
			// setters, which fill the Serialized string columns, and id values pass through
			// ToString. WasChangedSinceLastUpload is never assigned, so a fresh entity starts as
			// false. The entity is only returned, not saved.
			return new CollectableTaskEntity()
			{
				Id = dto.Id.ToString(),
				ServerTimestampDataOrDefinitionLastUpdatedAt = dto.ServerTimestampDataOrDefinitionLastUpdatedAt,
				ServerTimestampDataOrDefinitionLastUpdatedBy = dto.ServerTimestampDataOrDefinitionLastUpdatedBy,

				AuditorBatchId = dto.AuditorBatchId.ToString(),
				SkuPrimaryEan = dto.SkuPrimaryEan,
				SkuOtherEans = dto.SkuOtherEans,
				SkuNote = dto.SkuNote,
				SkuCategoryL1 = dto.SkuCategoryL1,
				SkuCategoryL2 = dto.SkuCategoryL2,
				SkuCategoryL3 = dto.SkuCategoryL3,
				L3CategoryId = dto.L3CategoryId.ToString(),
				SkuDescription = dto.SkuDescription,
				SkuExpectedPrice = dto.SkuExpectedPrice,
				SkuActualPrice = dto.CF_ActualPrice,
				SkuRegularPrice = dto.CF_RegularPrice,
				MinimumPromotedPrice = dto.MinimumPromotedPrice,
				MaximumPromotedPrice = dto.MaximumPromotedPrice,
				MinimumNonPromotedPrice = dto.MinimumNonPromotedPrice,
				MaximumNonPromotedPrice = dto.MaximumNonPromotedPrice,
				MinimumPrice = dto.MinimumPrice,
				MaximumPrice = dto.MaximumPrice,
				SkuUnit = dto.SkuUnit,
				SkuSupplierName = dto.SkuSupplierName,
				SkuVolume = dto.SkuVolume,
				BatchInsertOrderIndex = dto.BatchInsertOrderIndex,
				CF_CompletedAt = dto.CF_CompletedAt,
				CF_CompletedBy = dto.CF_CompletedBy,
				CF_LastUpdatedAt = dto.CF_LastUpdatedAt,
				CF_LastUpdatedBy = dto.CF_LastUpdatedBy,
				CF_CreatedAt = dto.CF_CreatedAt,
				CF_CreatedBy = dto.CF_CreatedBy,
                CF_CompletedByApplicationVersion = dto.CF_CompletedByApplicationVersion,

                CF_ActualPriceValidFrom = dto.CF_ActualPriceValidFrom,
                CF_ActualPriceValidTo = dto.CF_ActualPriceValidTo,

				CF_PromoType1ValidFrom = dto.CF_PromoType1ValidFrom,
                CF_PromoType2ValidFrom = dto.CF_PromoType2ValidFrom,
                CF_PromoType3ValidFrom = dto.CF_PromoType3ValidFrom,
                CF_PromoType1ValidTo = dto.CF_PromoType1ValidTo,
                CF_PromoType2ValidTo = dto.CF_PromoType2ValidTo,
                CF_PromoType3ValidTo = dto.CF_PromoType3ValidTo,


				CF_ActualPrice = dto.CF_ActualPrice,
				CF_IsPromoPrice = dto.CF_IsPromoPrice,
				CF_IsPresent = dto.CF_IsPresent,
				CF_SearchableCatalogItemId = dto.CF_SearchableCatalogItemId.ToString(),
				CF_RegularPrice = dto.CF_RegularPrice,
				CF_PromoNote = dto.CF_PromoNote,
				CF_PromoTypeFreeText = dto.CF_PromoTypeFreeText,
				CF_PromoType1Id = dto.CF_PromoType1Id.ToString(),
                CF_PromoType2Id = dto.CF_PromoType2Id.ToString(),
                CF_PromoType3Id = dto.CF_PromoType3Id.ToString(),

				CF_PromoType1NumericValue = dto.CF_PromoType1NumericValue,
                CF_PromoType2NumericValue = dto.CF_PromoType2NumericValue,
                CF_PromoType3NumericValue = dto.CF_PromoType3NumericValue,
                CF_PromoType1NumericValue2 = dto.CF_PromoType1NumericValue2,
                CF_PromoType2NumericValue2 = dto.CF_PromoType2NumericValue2,
                CF_PromoType3NumericValue2 = dto.CF_PromoType3NumericValue2,
                CF_PromoType1NumericValue3 = dto.CF_PromoType1NumericValue3,
                CF_PromoType2NumericValue3 = dto.CF_PromoType2NumericValue3,
                CF_PromoType3NumericValue3 = dto.CF_PromoType3NumericValue3,

				CF_Description = dto.CF_Description,

				CF_CountryOfOrigin = dto.CF_CountryOfOrigin,
				CF_CountryOfOriginCodeId = dto.CF_CountryOfOriginCodeId.ToString(),
				CF_CategoryOtherText = dto.CF_CategoryOtherText,
				CF_CategoryId = dto.CF_CategoryId.ToString(),
				CF_Manufacturer = dto.CF_Manufacturer,

				CF_NoOfLinearMetersOfShelf = dto.CF_NoOfLinearMetersOfShelf,
				CF_NoOfFacings = dto.CF_NoOfFacings,
				CF_ShelfNo= dto.CF_ShelfNo,
				CF_RegalNo = dto.CF_RegalNo,
				CF_Size = dto.CF_Size,
				CF_SizeUnit = dto.CF_SizeUnit,
				CF_Volume = dto.CF_Volume,
				CF_VolumeUnit = dto.CF_VolumeUnit,
				CF_Width = dto.CF_Width,
				CF_Height = dto.CF_Height,
				CF_Length = dto.CF_Length,
				CF_Calibre = dto.CF_Calibre,
				CF_CalibreFreeText = dto.CF_CalibreFreeText,
				CF_Colour = dto.CF_Colour,
				CF_Flavour = dto.CF_Flavour,
				CF_PackageType = dto.CF_PackageType,

				CF_PackageTypeCodeId = dto.CF_PackageTypeCodeId.ToString(),
				CF_VolumeUnitCodeId = dto.CF_VolumeUnitCodeId.ToString(),
				CF_QualityCodeId = dto.CF_QualityCodeId.ToString(),
				CF_Note = dto.CF_Note,

				CF_WasSkipped = dto.CF_WasSkipped,
				CF_IsCreatedByAuditorApp = dto.CF_IsCreatedByAuditorApp,
				CF_IsSubstitute = dto.CF_IsSubstitute,
				CF_EAN = dto.CF_EAN,
				CF_IsPromoMaterialAvailableAtPOS = dto.CF_IsPromoMaterialAvailableAtPOS,


				CF_ImageFileName01 = dto.CF_ImageFileName01,
				CF_ImageFileName02 = dto.CF_ImageFileName02,
				CF_ImageFileName03 = dto.CF_ImageFileName03,
				CF_ImageFileName04 = dto.CF_ImageFileName04,
				CF_ImageFileName05 = dto.CF_ImageFileName05,
				CF_ImageFileName06 = dto.CF_ImageFileName06,
				CF_ImageFileName07 = dto.CF_ImageFileName07,
				CF_ImageFileName08 = dto.CF_ImageFileName08,
				CF_ImageFileName09 = dto.CF_ImageFileName09,
				CF_ImageFileName10 = dto.CF_ImageFileName10,
				CF_MandatoryImageFileName = dto.CF_MandatoryImageFileName,
				CF_CreatedByAuditorAppTaskGuid = dto.CF_CreatedByAuditorAppTaskGuid.ToString(),
				TakeMandatoryImage = dto.TakeMandatoryImage,
				CF_SmallChangesInProduct = dto.CF_SmallChangesInProduct,
				CF_RegularPriceIsMissing = dto.CF_RegularPriceIsMissing,
				CF_CustomCollectableFreeTextField01 = dto.CF_CustomCollectableFreeTextField01,
				CF_CustomCollectableFreeTextField02 = dto.CF_CustomCollectableFreeTextField02,
				CF_CustomCollectableFreeTextField03 = dto.CF_CustomCollectableFreeTextField03,
				CF_CustomCollectableFreeTextField04 = dto.CF_CustomCollectableFreeTextField04,
				CF_CustomCollectableFreeTextField05 = dto.CF_CustomCollectableFreeTextField05,
				CF_PricePerUnit = dto.CF_PricePerUnit,

				CF_TaskCollectionNumber = dto.CF_TaskCollectionNumber,

				CF_CustomCollectableDropdownField01CodeId = dto.CF_CustomCollectableDropdownField01CodeId.ToString(),
				CF_CustomCollectableDropdownField02CodeId = dto.CF_CustomCollectableDropdownField02CodeId.ToString(),
				CF_CustomCollectableDropdownField03CodeId = dto.CF_CustomCollectableDropdownField03CodeId.ToString(),
				CF_CustomCollectableDropdownField04CodeId = dto.CF_CustomCollectableDropdownField04CodeId.ToString(),
				CF_CustomCollectableDropdownField05CodeId = dto.CF_CustomCollectableDropdownField05CodeId.ToString()

            };
		}
        #endregion "ISqlite SerializedColumns interfaces"
    }
}
