/*
 * Keeps one auditor batch on the device as a SQLite row. The row holds identity, store and project
 * text, server and fieldwork timestamps stored as strings, a change flag for upload, and a long
 * list of nullable collection, display and validation settings. FromDTO builds a new row from a
 * CollectableAuditorBatchWithoutTasksDto, copying each setting one to one and passing timestamps
 * through the DateTimeOffset properties, whose setters write the Serialized* strings. Reading a
 * timestamp parses its string back with the invariant culture, so the strings are the stored state
 * and the typed properties are only views over them. Apart from those views, no member reads
 * another, and no setting is interpreted here.
 */
using System;
using dalvetec.shared.xapps;
using SQLite;
using System.Globalization;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.CrossStack.Shared;

namespace Cenovka.Model
{
    /// <summary>
    /// sqlite-net maps this class through its attributes: PrimaryKey on Id, MaxLength on text
    /// columns, and Ignore on the DateTimeOffset views, so only their string forms become columns.
    /// The class declares no explicit interface members, so everything the four implemented
    /// interfaces ask for is met by the public properties below.
    /// </summary>
    public class CollectableAuditorBatchEntity : IWasChangedSinceLastUpload, CrossStack.Shared.ICollectableSetServerAndClientSharedConfiguration, CrossStack.Shared.IRequirePictureAlways, CrossStack.Shared.ICollectableFieldsConfiguration
    {
        #region Local fields

        //Local fields
        public bool? HiddenFromAuditorOnDevice { get; set; }
        
        /// <summary>
        /// Kept only as text. Unlike most Serialized* columns it has no DateTimeOffset view in this
        /// class, and FromDTO does not assign it, so a freshly built entity has null here.
        /// </summary>
        [MaxLength(50)]
        public string SerializedServerLockedForAuditorAt { get; set; } = null;

        // Casy pro kontroly statusu úkolů ve fieldworku !!!!!!!!!
        [MaxLength(50)]
        public string SerializedServerCreatedAt { get; set; } = null;
        /// <summary>
        /// Backing text for ServerCompletedAt. FromDTO fills it indirectly by assigning the DTO's
        /// ServerCompletedAt to that property.
        /// </summary>
        [MaxLength(50)]
        public string SerializedServerCompletedAt { get; set; } = null;
        /// <summary>
        /// Backing text for ServerClosedAt. Null, empty or whitespace text makes the view return
        /// null instead of parsing.
        /// </summary>
        [MaxLength(50)]
        public string SerializedServerClosedAt { get; set; } = null;

        #region Fieldwork times
        // Casy pro kontrolu dkonceni ukolu
        [MaxLength(50)]
        public string SerializedServerLastGeneratedOrUpdatedAt { get; set; } = null;
        /// <summary>
        /// Backing text for FieldworkStart, written only through that property's setter in FromDTO.
        /// </summary>
        [MaxLength(50)]
        public string SerializedFieldworkStart { get; set; } = null;
        /// <summary>
        /// Backing text for FieldworkEnd. Like its start counterpart, it is set through the view in
        /// FromDTO, never copied as a raw string.
        /// </summary>
        [MaxLength(50)]
        public string SerializedFieldworkEnd { get; set; } = null;
        #endregion

        //jestli uz doslo ke zmene vuci serveru
        public bool WasChangedSinceLastUpload { get; set; }

        /// <summary>
        /// Declared without MaxLength, so sqlite-net gives the column no declared length. FromDTO
        /// copies the DTO's Note unchanged, including null.
        /// </summary>
        public string Note { get; set; } = null;

        #region From DTO - Collectable Set Fields Configuration, which allows reusing the views from 'Collect' project

        /// <summary>
        /// Every nullable flag in this block keeps three states: true, false and null. FromDTO
        /// copies the DTO value as is, so a null from the server stays null here and is not turned
        /// into false.
        /// </summary>
        public bool? CollectPrice { get; set; }
        public bool? CollectIsPromo { get; set; }
        public bool? CollectRegularPrice { get; set; }
        public bool? CollectPromoTypeFreeText { get; set; }
        public bool? CollectCategory { get; set; }
        public bool? CollectCategoryOtherText { get; set; }
        public bool? CollectCategoryWithL3Hierarchy { get; set; }
        /// <summary>
        /// A single flag whose name describes a rule combining regular and actual price. This class
        /// only stores the value and applies no such rule itself.
        /// </summary>
        public bool? CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing { get; set; }
        public bool? CollectSmallChangesInProduct { get; set; }
        public bool? CollectPromoDetails { get; set; }
        public bool? CollectManufacturer { get; set; }
        public bool? CollectNoOfLinearMetersOfShelf { get; set; }
        public bool? CollectNoOfFacings { get; set; }
        public bool? CollectShelfNo { get; set; }

        /// <summary>
        /// Copied from the DTO's CollectRegalNo alongside CollectShelfNo in FromDTO. No check ties
        /// the two flags together here.
        /// </summary>
        public bool? CollectRegalNo { get; set; }

        public bool? CollectSize { get; set; }
        public bool? CollectVolume { get; set; }
        public bool? CollectVolumeWithoutUnit { get; set; }
        /// <summary>
        /// CollectVolume, CollectVolumeWithoutUnit and CollectVolumeWithUnitDropdown are stored
        /// independently. Nothing in this class stops more than one of them from being true at the
        /// same time.
        /// </summary>
        public bool? CollectVolumeWithUnitDropdown { get; set; }
        public bool? CollectDimensions { get; set; }
        public bool? CollectCalibre { get; set; }
        public bool? CollectCalibreFreeText { get; set; }
        public bool? CollectColour { get; set; }
        public bool? CollectFlavour { get; set; }
        public bool? CollectEan { get; set; }
        public bool? CollectNote { get; set; }
        public bool? CollectIsPromoMaterialAvailableAtPOS { get; set; }
        public bool? CollectCountryOfOriginFreeText { get; set; }
        public bool? CollectCountryOfOriginDropdown { get; set; }
        public bool? CollectPackageTypeFreeText { get; set; }
        public bool? CollectPackageTypeDropdown { get; set; }

        public bool? CollectQualityCodeDropdown { get; set; }

        public bool? CollectProjectFacingType { get; set; }

        public bool? CollectPriceValidity { get; set; }
        public bool? CollectPromoTypeValidity { get; set; }

        public bool? OpenTaskAfterEanSearch { get; set; }
        /// <summary>
        /// Flags like this one arrive from the DTO and are never read by this class. Their effect
        /// depends entirely on the code that consumes the implemented interfaces.
        /// </summary>
        public bool? RequirePictureForSubstitute { get; set; }

        public bool? RequirePictureAlways { get; set; }

        /// <summary>
        /// A numeric threshold rather than a flag. The DTO value is stored as given, including
        /// null, zero or negative numbers, because no range or sign check happens here.
        /// </summary>
        public double? RequirePictureForPriceDifference { get; set; }
        public bool? RequireAtLeastOnePictureForNewItem { get; set; }
        public bool? RequireOnlyConfirmationForPriceDifference { get; set; }
        public bool? EnableFreeItemCollection { get; set; }
        public bool? IsOpeningTaskFromAnotherTaskIfEanDetected { get; set; }

        /// <summary>
        /// The only setting in this block typed as a plain bool. It defaults to false and cannot
        /// record a missing value the way the nullable flags can.
        /// </summary>
        public bool EnableUploadImagesVia3G { get; set; }

        public bool? SearchBarAutofocus { get; set; }
        public bool? HideApplicationSearchBar { get; set; }
        public bool? HideFreeItemDescriptionField { get; set; }
        public bool? RequirePictureForMissingPrice { get; set; }

        /// <summary>
        /// Stored separately from MandatoryVolumeAndUnitForSubstitute below. Each flag is copied on
        /// its own, with no derivation between them.
        /// </summary>
        public bool? VolumeIsMandatory { get; set; }
        public bool? MandatoryVolumeAndUnitForSubstitute { get; set; }
        public bool? HideCopyCurrentTaskValuesIntoTheNextTask { get; set; }
        /// <summary>
        /// A threshold paired by name with RequireOnlyConfirmationForVolumeDifference and
        /// RequirePictureForMissingVolume. All three are copied independently from the DTO.
        /// </summary>
        public double? RequirePictureForVolumeDifference { get; set; }
        public bool? RequireOnlyConfirmationForVolumeDifference { get; set; }
        public bool? RequirePictureForMissingVolume { get; set; }

        /// <summary>
        /// Two numeric thresholds, each followed by a matching confirmation flag. FromDTO copies
        /// all four members one to one, so a threshold can be set while its flag is null, or the
        /// reverse.
        /// </summary>
        public double? RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }
        public bool? RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }
        public double? RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }
        public bool? RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }

        /// <summary>
        /// Nullable values of ConfirmationAction copied from the DTO in FromDTO. This class never
        /// evaluates them, so null simply means the DTO carried none.
        /// </summary>
        public ConfirmationAction? ActionIfPriceIsLowerThenCalculatedPromoPrice { get; set; }
        public ConfirmationAction? ActionIfPriceIsOutOfMinimumAndMaximumPrices { get; set; }
        public bool? IgnoreActionForPromotedPrice { get; set; }
        public bool? AlwaysCalculatePromoPriceBasedOnActualPrice { get; set; }

        /// <summary>
        /// Two independent display flags for the price and volume fields, each copied unchanged
        /// from the DTO.
        /// </summary>
        public bool? Hide00ButtonNextToTheVolumeEntryField { get; set; }
        public bool? Hide00ButtonNextToThePriceFields { get; set; }

        public bool? MatchOnlyExactEAN { get; set; }

        public bool? ShowVolumeAndUnit { get; set; }
        public bool? ShowCategoryLabel { get; set; }
        public bool? ShowSupplier { get; set; }
        public bool? ShowEanAndNote { get; set; }
        public bool? ShowPricesInTaskOverview { get; set; }
        public bool? CompareExpectedPriceOnlyToRegularPrice { get; set; }

        /// <summary>
        /// Copied from the DTO. Its placement among the display flags has no effect on how it is
        /// stored.
        /// </summary>
        public bool? EnableSkipAllUncompletedTasks { get; set; }
    
        public bool? SearchOtherEans { get; set; }
        /// <summary>
        /// Upper limits stored exactly as received. Zero or negative values are not rejected here,
        /// and null is kept as null.
        /// </summary>
        public int? MaximumFacingWidth { get; set; }
        public int? MaximumFacingHeight { get; set; }
        public int? MaximumFacingDepth { get; set; }
        public int? MaximumCountOfFacings { get; set; }
        public int? MaximumTotalStock { get; set; }
        public ConfirmationAction? ActionIfCollectedValueIsLargerThenMaximumFacingValue { get; set; }
        public bool? EnablePriceDecimals { get; set; }
        public bool? RequireConfirmationToSkipTheTaskWithData { get; set; }
        /// <summary>
        /// Uses ConfirmationAndNotAllowToSaveAction, while the next property uses
        /// OnlyConfirmationAction. Each keeps its own type from the DTO without conversion.
        /// </summary>
        public ConfirmationAndNotAllowToSaveAction? ActionIfNoAtLeastOneFacing { get; set; }
        public OnlyConfirmationAction? ActionIfNotNewFacingAdded { get; set; }
        public bool? AlwaysCollectFacingLocationWithFacingType { get; set; }
        /// <summary>
        /// Nullable CollectAreaEnum copied straight from the DTO's CollectArea.
        /// </summary>
        public CollectAreaEnum? CollectArea { get; set; }

        public bool? EnableCategoryWithL3HierarchyCollectionForAllItems { get; set; }

        public bool? TurnOnCopyCategoriesByDefault { get; set; }
        /// <summary>
        /// Shares its type with ActionIfNoAtLeastOneFacing. It is paired by name with
        /// TurnOnCopyCategoriesByDefault, but the two are not linked in code.
        /// </summary>
        public ConfirmationAndNotAllowToSaveAction? ActionIfNoCategoriesOnSave { get; set; }

        /// <summary>
        /// Ten label strings, paired by number with the ten UseSearchableCatalogCharacteristic
        /// flags below. The pairing exists only in the names: nothing here checks that a label is
        /// present when its flag is true.
        /// </summary>
        public string SearchableCatalogCharacteristic1Label { get; set; }
        public string SearchableCatalogCharacteristic2Label { get; set; }
        public string SearchableCatalogCharacteristic3Label { get; set; }
        public string SearchableCatalogCharacteristic4Label { get; set; }
        public string SearchableCatalogCharacteristic5Label { get; set; }
        public string SearchableCatalogCharacteristic6Label { get; set; }
        public string SearchableCatalogCharacteristic7Label { get; set; }
        public string SearchableCatalogCharacteristic8Label { get; set; }
        public string SearchableCatalogCharacteristic9Label { get; set; }
        public string SearchableCatalogCharacteristic10Label { get; set; }
        /// <summary>
        /// Module and product-group switches for the searchable catalog, stored next to the
        /// per-characteristic flags and copied individually in FromDTO.
        /// </summary>
        public bool? UseSearchableCatalogModule { get; set; }
        public bool? UseSearchableCatalogProductGroup { get; set; }
        public bool? UseSearchableCatalogCharacteristic1 { get; set; }
        public bool? UseSearchableCatalogCharacteristic2 { get; set; }
        public bool? UseSearchableCatalogCharacteristic3 { get; set; }
        public bool? UseSearchableCatalogCharacteristic4 { get; set; }
        public bool? UseSearchableCatalogCharacteristic5 { get; set; }
        public bool? UseSearchableCatalogCharacteristic6 { get; set; }
        public bool? UseSearchableCatalogCharacteristic7 { get; set; }
        public bool? UseSearchableCatalogCharacteristic8 { get; set; }
        public bool? UseSearchableCatalogCharacteristic9 { get; set; }
        public bool? UseSearchableCatalogCharacteristic10 { get; set; }

        /// <summary>
        /// Switch for the five free-text labels that follow; CollectCustomCollectableDropdownFields
        /// plays the same role for the five dropdown labels. Labels are stored even when their
        /// switch is false or null.
        /// </summary>
        public bool? CollectCustomCollectableFreeTextFields { get; set; }
        public string CustomCollectableFreeTextField01Label { get; set; }
        public string CustomCollectableFreeTextField02Label { get; set; }
        public string CustomCollectableFreeTextField03Label { get; set; }
        public string CustomCollectableFreeTextField04Label { get; set; }
        public string CustomCollectableFreeTextField05Label { get; set; }
        /// <summary>
        /// Gate for the five dropdown label strings below. As with the free-text group, only the
        /// names connect the gate to its labels.
        /// </summary>
        public bool? CollectCustomCollectableDropdownFields { get; set; }
        public string CustomCollectableDropdownField01Label { get; set; }
        public string CustomCollectableDropdownField02Label { get; set; }
        public string CustomCollectableDropdownField03Label { get; set; }
        public string CustomCollectableDropdownField04Label { get; set; }
        public string CustomCollectableDropdownField05Label { get; set; }

        public bool? HidePromoNoteField { get; set; }

        public bool? CollectPricePerUnit { get; set; }
        /// <summary>
        /// A double tolerance stored without range validation. It is copied from the DTO together
        /// with the other price-per-unit settings.
        /// </summary>
        public double? PricePerUnitRoundingError { get; set; }

        /// <summary>
        /// Nullable integer base volume stored as received. Zero is not guarded against here, so
        /// any division by it would happen elsewhere.
        /// </summary>
        public int? PricePerUnitBaseVolume { get; set; }
        /// <summary>
        /// Nullable PricePerUnitCheckAppliedTo value. Note that the property name says AppliesTo
        /// while the type says AppliedTo.
        /// </summary>
        public PricePerUnitCheckAppliedTo? PricePerUnitCheckAppliesTo { get; set; }
        public ConfirmationAction? ActionIfPricePerUnitVsPricePerPackageToMuchDifferent { get; set; }
        public bool? PricePerUnitIsMandatory { get; set; }

        #region Task collection number (V1.1.0)
        /// <summary>
        /// The last member assigned in FromDTO's initializer. Like the others it is a direct copy,
        /// so null stays null.
        /// </summary>
        public bool? IsUsingTaskCollectionNumber { get; set; }
        #endregion

        #endregion

        #endregion

        #region Computed properties

        //Computed properties
        [Ignore]
        public DateTimeOffset? ServerCreatedAt
        {
            // Returns null when the stored text is null, empty or whitespace only. Otherwise it
            // calls DateTimeOffset.Parse with the invariant culture, which throws FormatException
            // on text it cannot read, so a malformed column value surfaces on every read.
            get
            {
                return string.IsNullOrWhiteSpace(SerializedServerCreatedAt) ? null : DateTimeOffset.Parse(SerializedServerCreatedAt, CultureInfo.InvariantCulture);
            }
            // Writes the text through ToSortableString. Because the property is marked Ignore, the
            // string column is the only thing sqlite-net persists.
            set
            {
                // What ToSortableString produces must be readable by the invariant-culture Parse
                // in the getter, or the value cannot be read back after a round trip.
                SerializedServerCreatedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// Backed by SerializedServerDownloadedAt, which is declared further down with the other
        /// string dates. FromDTO fills it from the DTO's ServerFirstDownloadedByAuditorAt, not from
        /// a member of the same name.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerDownloadedAt
        {
            get
            {
                // Follows the same rule as the other views: blank text gives null, and anything
                // else must parse under the invariant culture.
                return string.IsNullOrWhiteSpace(SerializedServerDownloadedAt) ? null : DateTimeOffset.Parse(SerializedServerDownloadedAt, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedServerDownloadedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// Reads and writes SerializedServerClosedAt using the same blank-to-null and parse rules
        /// as ServerCreatedAt.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerClosedAt
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedServerClosedAt) ? null : DateTimeOffset.Parse(SerializedServerClosedAt, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedServerClosedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// Backed by SerializedServerActivatedAt from the string-dates region and set from the
        /// DTO's ServerActivatedAt.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerActivatedAt
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedServerActivatedAt) ? null : DateTimeOffset.Parse(SerializedServerActivatedAt, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedServerActivatedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// The name differs from its backing string: it reads and writes SerializedEndTime. FromDTO
        /// sets it from the DTO's RequestedEndTime.
        /// </summary>
        [Ignore]
        public DateTimeOffset? RequestedEndTime
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedEndTime) ? null : DateTimeOffset.Parse(SerializedEndTime, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedEndTime = value.ToSortableString();
            }
        }

        /// <summary>
        /// View over SerializedStartTime. Because it is marked Ignore, assigning StartTime is the
        /// only way FromDTO fills that column.
        /// </summary>
        [Ignore]
        public DateTimeOffset? StartTime
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedStartTime) ? null : DateTimeOffset.Parse(SerializedStartTime, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedStartTime = value.ToSortableString();
            }
        }

        /// <summary>
        /// View over SerializedServerCompletedAt. A whitespace-only string such as three spaces
        /// yields null rather than an exception.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerCompletedAt
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedServerCompletedAt) ? null : DateTimeOffset.Parse(SerializedServerCompletedAt, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedServerCompletedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// View over SerializedServerLastGeneratedOrUpdatedAt. Its companion text
        /// ServerLastGeneratedOrUpdatedBy is a plain string without a view.
        /// </summary>
        [Ignore]
        public DateTimeOffset? ServerLastGeneratedOrUpdatedAt
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedServerLastGeneratedOrUpdatedAt) ? null : DateTimeOffset.Parse(SerializedServerLastGeneratedOrUpdatedAt, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedServerLastGeneratedOrUpdatedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// Backed by SerializedCF_CompletedAt, which, unlike the other date strings, has no
        /// MaxLength attribute.
        /// </summary>
        [Ignore]
        public DateTimeOffset? CF_CompletedAt
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedCF_CompletedAt) ? null : DateTimeOffset.Parse(SerializedCF_CompletedAt, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedCF_CompletedAt = value.ToSortableString();
            }
        }

        /// <summary>
        /// View over SerializedFieldworkStart, which is declared near the top of the class with
        /// FieldworkEnd's text.
        /// </summary>
        [Ignore]
        public DateTimeOffset? FieldworkStart
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedFieldworkStart) ? null : DateTimeOffset.Parse(SerializedFieldworkStart, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedFieldworkStart = value.ToSortableString();
            }
        }

        /// <summary>
        /// View over SerializedFieldworkEnd. Parsing follows the same rules, so bad stored text
        /// throws on read.
        /// </summary>
        [Ignore]
        public DateTimeOffset? FieldworkEnd
        {
            get
            {
                return string.IsNullOrWhiteSpace(SerializedFieldworkEnd) ? null : DateTimeOffset.Parse(SerializedFieldworkEnd, CultureInfo.InvariantCulture);
            }
            set
            {
                SerializedFieldworkEnd = value.ToSortableString();
            }
        }


        #region From DTO - Collectable Set Fields Configuration, which allows reusing the views from 'Collect' project
        //From DTO - Collectable Set Fields Configuration, which allows reusing the views from 'Collect' project
        public string SerializedCF_CompletedAt { get; set; }
        /// <summary>
        /// Plain text copied from the DTO's CF_CompletedBy, with no declared length.
        /// </summary>
        public string CF_CompletedBy { get; set; }
        /// <summary>
        /// Copied as text next to the ServerLastGeneratedOrUpdatedAt assignment in FromDTO.
        /// </summary>
        public string ServerLastGeneratedOrUpdatedBy { get; set; }

        /// <summary>
        /// Nullable limit stored as given. Zero, negative values or null pass through unchanged.
        /// </summary>
        public int? MaxNumberOfImagesPerTask { get; set; }

        /// <summary>
        /// These flags sit in this region but are copied in FromDTO the same way as the settings
        /// declared earlier.
        /// </summary>
        public bool? RequireEanForSubstitute { get; set; }
        public bool? RequirePicturePerEachFacingTypeLocation { get; set; }
        public bool? DisableConfirmationDialogForNewFacing { get; set; }
        public bool? CollectPresence { get; set; }

        /// <summary>
        /// Copied from the DTO's CollectSearchableCatalogItem alongside CollectPresence.
        /// </summary>
        public bool? CollectSearchableCatalogItem { get; set; }
        #endregion


        #endregion

        #region Primary key

        //Primary key
        [PrimaryKey, MaxLength(50)]
        public string Id { get; set; } = null;
        #endregion

        #region Foreign Keys

        // FKs
        [MaxLength(50)]
        public string ProjectId { get; set; } = null;
        /// <summary>
        /// Basket and store text columns declare 255 characters, while the Id and ProjectId columns
        /// declare 50. SQLite does not enforce a declared varchar length.
        /// </summary>
        [MaxLength(255)]
        public string BasketName { get; set; } = null;
        /// <summary>
        /// Copied from the DTO's StoreName without trimming or truncation.
        /// </summary>
        [MaxLength(255)]
        public string StoreName { get; set; } = null;
        /// <summary>
        /// Copied as is. The 255 length is only a column declaration.
        /// </summary>
        [MaxLength(255)]
        public string StoreAddress { get; set; } = null;
        /// <summary>
        /// Filled from the DTO's StoreRegion in FromDTO.
        /// </summary>
        [MaxLength(255)]
        public string StoreRegion { get; set; } = null;

        /// <summary>
        /// Declared with 50 characters rather than the 255 used for basket and store text. Nothing
        /// here trims a longer project name before storing it.
        /// </summary>
        [MaxLength(50)]
        public string ProjectName { get; set; } = null;

        //UserId hide
        [MaxLength(50)]
        public string AuditorId { get; set; } = null;
        #endregion

        #region DateTimes stored as strings

        // As Strings
        [MaxLength(50)]
        public string SerializedStartTime { get; set; } = null;
        /// <summary>
        /// Backing text for RequestedEndTime, despite the shorter name.
        /// </summary>
        [MaxLength(50)]
        public string SerializedEndTime { get; set; } = null;
        /// <summary>
        /// Backing text for ServerDownloadedAt. The DTO value it comes from is
        /// ServerFirstDownloadedByAuditorAt.
        /// </summary>
        [MaxLength(50)]
        public string SerializedServerDownloadedAt { get; set; } = null;
        /// <summary>
        /// Backing text for ServerActivatedAt, written through that property in FromDTO.
        /// </summary>
        [MaxLength(50)]
        public string SerializedServerActivatedAt { get; set; } = null;
        #endregion

        #region Further fields

        //Further 

        //jmeno auditora, kteremu je projekt priradene - hide pro reporting
        public string AssignedAuditorUsername { get; set; } = null;

        /// <summary>
        /// Copied from the DTO in FromDTO. This class does not otherwise use it.
        /// </summary>
        public string ApplicationLabelSuffix { get; set; } = null;
        #endregion

        /// <summary>
        /// Builds a new entity with an object initializer and reads nothing from an existing row.
        /// HiddenFromAuditorOnDevice, SerializedServerLockedForAuditorAt and AuditorId therefore
        /// come back null, and WasChangedSinceLastUpload comes back false. If the result is saved
        /// with replace semantics over a row with the same Id, those local values are overwritten
        /// by these defaults. Id and ProjectId are produced with ToString, so the stored keys are
        /// the text form of the DTO's values.
        /// </summary>
        public static CollectableAuditorBatchEntity FromDTO(CollectableAuditorBatchWithoutTasksDto withTasksDto)
        {
            // No assignment depends on another, so the order inside the initializer does not
            // matter. Timestamp members go through the DateTimeOffset setters, so each matching
            // Serialized* string is produced by ToSortableString rather than copied from the DTO.
            return new CollectableAuditorBatchEntity
            {
                Id = withTasksDto.Id.ToString(),
                ProjectId = withTasksDto.ProjectId.ToString(),
                BasketName = withTasksDto.BasketName,
                ProjectName = withTasksDto.ProjectName,
                StoreName = withTasksDto.StoreName,
                StoreAddress = withTasksDto.StoreAddress,
                StoreRegion = withTasksDto.StoreRegion,
                ServerDownloadedAt = withTasksDto.ServerFirstDownloadedByAuditorAt,
                ServerCreatedAt = withTasksDto.ServerCreatedAt,
                ServerLastGeneratedOrUpdatedAt = withTasksDto.ServerLastGeneratedOrUpdatedAt,
                ServerLastGeneratedOrUpdatedBy = withTasksDto.ServerLastGeneratedOrUpdatedBy,
                ServerClosedAt = withTasksDto.ServerClosedAt,
                ServerActivatedAt = withTasksDto.ServerActivatedAt,
                StartTime = withTasksDto.StartTime,
                RequestedEndTime = withTasksDto.RequestedEndTime,
                ServerCompletedAt = withTasksDto.ServerCompletedAt,
                CF_CompletedAt = withTasksDto.CF_CompletedAt,
                CF_CompletedBy = withTasksDto.CF_CompletedBy,
                AssignedAuditorUsername = withTasksDto.AssignedAuditorUsername,

                #region DTO fields
                //From DTO - Collectable Set Fields Configuration, which allows reusing the views from 'Collect' project
                Note = withTasksDto.Note,
                CollectManufacturer = withTasksDto.CollectManufacturer,
                CollectNoOfLinearMetersOfShelf = withTasksDto.CollectNoOfLinearMetersOfShelf,
                CollectNoOfFacings = withTasksDto.CollectNoOfFacings,
                CollectShelfNo = withTasksDto.CollectShelfNo,
                CollectRegalNo = withTasksDto.CollectRegalNo,

                CollectSize = withTasksDto.CollectSize,
                CollectVolume = withTasksDto.CollectVolume,
                CollectDimensions = withTasksDto.CollectDimensions,
                CollectCalibre = withTasksDto.CollectCalibre,
                CollectCalibreFreeText = withTasksDto.CollectCalibreFreeText,
                CollectColour = withTasksDto.CollectColour,
                CollectFlavour = withTasksDto.CollectFlavour,
                CollectPackageTypeFreeText = withTasksDto.CollectPackageTypeFreeText,
                CollectPackageTypeDropdown = withTasksDto.CollectPackageTypeDropdown,
                CollectQualityCodeDropdown = withTasksDto.CollectQualityCodeDropdown,

                CollectEan = withTasksDto.CollectEan,
                CollectPrice = withTasksDto.CollectPrice,
                CollectIsPromo = withTasksDto.CollectIsPromo, 

                CollectPresence = withTasksDto.CollectPresence,
                CollectSearchableCatalogItem = withTasksDto.CollectSearchableCatalogItem,

                CollectRegularPrice = withTasksDto.CollectRegularPrice, 
                CollectPromoDetails = withTasksDto.CollectPromoDetails, 
                CollectPromoTypeFreeText = withTasksDto.CollectPromoTypeFreeText,
                CollectNote = withTasksDto.CollectNote,
                CollectIsPromoMaterialAvailableAtPOS = withTasksDto.CollectIsPromoMaterialAvailableAtPOS,
                CollectCountryOfOriginDropdown = withTasksDto.CollectCountryOfOriginDropdown,
                CollectCountryOfOriginFreeText = withTasksDto.CollectCountryOfOriginFreeText,

                RequirePictureForSubstitute = withTasksDto.RequirePictureForSubstitute,

                RequirePictureAlways = withTasksDto.RequirePictureAlways,

                RequirePictureForPriceDifference = withTasksDto.RequirePictureForPriceDifference,
                RequireAtLeastOnePictureForNewItem = withTasksDto.RequireAtLeastOnePictureForNewItem,
                RequireOnlyConfirmationForPriceDifference = withTasksDto.RequireOnlyConfirmationForPriceDifference,
                EnableFreeItemCollection = withTasksDto.EnableFreeItemCollection,
                IsOpeningTaskFromAnotherTaskIfEanDetected = withTasksDto.IsOpeningTaskFromAnotherTaskIfEanDetected,

                EnableUploadImagesVia3G = withTasksDto.EnableUploadImagesVia3G,
                MaxNumberOfImagesPerTask = withTasksDto.MaxNumberOfImagesPerTask,

                SearchBarAutofocus = withTasksDto.SearchBarAutofocus,
                HideApplicationSearchBar = withTasksDto.HideApplicationSearchBar,

                ShowCategoryLabel = withTasksDto.ShowCategoryLabel,
                ShowEanAndNote = withTasksDto.ShowEanAndNote,
                ShowVolumeAndUnit = withTasksDto.ShowVolumeAndUnit,
                ShowSupplier = withTasksDto.ShowSupplier,
                ShowPricesInTaskOverview = withTasksDto.ShowPricesInTaskOverview,
                CompareExpectedPriceOnlyToRegularPrice = withTasksDto.CompareExpectedPriceOnlyToRegularPrice,

                CollectCategoryOtherText = withTasksDto.CollectCategoryOtherText,
                CollectCategory = withTasksDto.CollectCategory,
                CollectCategoryWithL3Hierarchy = withTasksDto.CollectCategoryWithL3Hierarchy,
                CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing = withTasksDto.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing,
                HideFreeItemDescriptionField = withTasksDto.HideFreeItemDescriptionField,
                OpenTaskAfterEanSearch = withTasksDto.OpenTaskAfterEanSearch,
                RequireEanForSubstitute = withTasksDto.RequireEanForSubstitute,
                RequirePictureForMissingPrice = withTasksDto.RequirePictureForMissingPrice,

                RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference = withTasksDto.RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference,
                RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference = withTasksDto.RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference,

                Hide00ButtonNextToTheVolumeEntryField = withTasksDto.Hide00ButtonNextToTheVolumeEntryField,
                Hide00ButtonNextToThePriceFields = withTasksDto.Hide00ButtonNextToThePriceFields,

                MatchOnlyExactEAN = withTasksDto.MatchOnlyExactEAN,
                RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference = withTasksDto.RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference,
                RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference = withTasksDto.RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference,
                CollectSmallChangesInProduct = withTasksDto.CollectSmallChangesInProduct,
                CollectVolumeWithoutUnit = withTasksDto.CollectVolumeWithoutUnit,
                CollectVolumeWithUnitDropdown = withTasksDto.CollectVolumeWithUnitDropdown,
                CollectProjectFacingType = withTasksDto.CollectProjectFacingType,

                CollectPriceValidity = withTasksDto.CollectPriceValidity,
                CollectPromoTypeValidity = withTasksDto.CollectPromoTypeValidity,

                VolumeIsMandatory = withTasksDto.VolumeIsMandatory,
                MandatoryVolumeAndUnitForSubstitute = withTasksDto.MandatoryVolumeAndUnitForSubstitute,
                HideCopyCurrentTaskValuesIntoTheNextTask = withTasksDto.HideCopyCurrentTaskValuesIntoTheNextTask,
                RequireOnlyConfirmationForVolumeDifference = withTasksDto.RequireOnlyConfirmationForVolumeDifference,
                RequirePictureForMissingVolume = withTasksDto.RequirePictureForMissingVolume,
                RequirePictureForVolumeDifference = withTasksDto.RequirePictureForVolumeDifference,

                EnableSkipAllUncompletedTasks = withTasksDto.EnableSkipAllUncompletedTasks,

                SearchOtherEans = withTasksDto.SearchOtherEans,
                MaximumFacingWidth = withTasksDto.MaximumFacingWidth,
                MaximumFacingHeight = withTasksDto.MaximumFacingHeight,
                MaximumFacingDepth = withTasksDto.MaximumFacingDepth,
                MaximumCountOfFacings = withTasksDto.MaximumCountOfFacings,
                MaximumTotalStock = withTasksDto.MaximumTotalStock,
                AlwaysCollectFacingLocationWithFacingType = withTasksDto.AlwaysCollectFacingLocationWithFacingType,
                CollectArea = withTasksDto.CollectArea,
                EnablePriceDecimals = withTasksDto.EnablePriceDecimals,

                IgnoreActionForPromotedPrice = withTasksDto.IgnoreActionForPromotedPrice,
                AlwaysCalculatePromoPriceBasedOnActualPrice = withTasksDto.AlwaysCalculatePromoPriceBasedOnActualPrice,
                ActionIfPriceIsLowerThenCalculatedPromoPrice = withTasksDto.ActionIfPriceIsLowerThenCalculatedPromoPrice,
                ActionIfPriceIsOutOfMinimumAndMaximumPrices = withTasksDto.ActionIfPriceIsOutOfMinimumAndMaximumPrices,

                ActionIfCollectedValueIsLargerThenMaximumFacingValue = withTasksDto.ActionIfCollectedValueIsLargerThenMaximumFacingValue,
                RequireConfirmationToSkipTheTaskWithData = withTasksDto.RequireConfirmationToSkipTheTaskWithData,

                ApplicationLabelSuffix = withTasksDto.ApplicationLabelSuffix,
                RequirePicturePerEachFacingTypeLocation = withTasksDto.RequirePicturePerEachFacingTypeLocation,
                DisableConfirmationDialogForNewFacing = withTasksDto.DisableConfirmationDialogForNewFacing,

                ActionIfNoAtLeastOneFacing = withTasksDto.ActionIfNoAtLeastOneFacing,
                ActionIfNotNewFacingAdded = withTasksDto.ActionIfNotNewFacingAdded,

                #region Fieldwork times
                FieldworkStart = withTasksDto.FieldworkStart,
                FieldworkEnd = withTasksDto.FieldworkEnd,
                #endregion

                EnableCategoryWithL3HierarchyCollectionForAllItems = withTasksDto.EnableCategoryWithL3HierarchyCollectionForAllItems,

                TurnOnCopyCategoriesByDefault = withTasksDto.TurnOnCopyCategoriesByDefault,
                ActionIfNoCategoriesOnSave = withTasksDto.ActionIfNoCategoriesOnSave,

                SearchableCatalogCharacteristic1Label = withTasksDto.SearchableCatalogCharacteristic1Label,
                SearchableCatalogCharacteristic2Label = withTasksDto.SearchableCatalogCharacteristic2Label,
                SearchableCatalogCharacteristic3Label = withTasksDto.SearchableCatalogCharacteristic3Label,
                SearchableCatalogCharacteristic4Label = withTasksDto.SearchableCatalogCharacteristic4Label,
                SearchableCatalogCharacteristic5Label = withTasksDto.SearchableCatalogCharacteristic5Label,
                SearchableCatalogCharacteristic6Label = withTasksDto.SearchableCatalogCharacteristic6Label,
                SearchableCatalogCharacteristic7Label = withTasksDto.SearchableCatalogCharacteristic7Label,
                SearchableCatalogCharacteristic8Label = withTasksDto.SearchableCatalogCharacteristic8Label,
                SearchableCatalogCharacteristic9Label = withTasksDto.SearchableCatalogCharacteristic9Label,
                SearchableCatalogCharacteristic10Label = withTasksDto.SearchableCatalogCharacteristic10Label,
                UseSearchableCatalogCharacteristic1 = withTasksDto.UseSearchableCatalogCharacteristic1,
                UseSearchableCatalogCharacteristic2 = withTasksDto.UseSearchableCatalogCharacteristic2,
                UseSearchableCatalogCharacteristic3 = withTasksDto.UseSearchableCatalogCharacteristic3,
                UseSearchableCatalogCharacteristic4 = withTasksDto.UseSearchableCatalogCharacteristic4,
                UseSearchableCatalogCharacteristic5 = withTasksDto.UseSearchableCatalogCharacteristic5,
                UseSearchableCatalogCharacteristic6 = withTasksDto.UseSearchableCatalogCharacteristic6,
                UseSearchableCatalogCharacteristic7 = withTasksDto.UseSearchableCatalogCharacteristic7,
                UseSearchableCatalogCharacteristic8 = withTasksDto.UseSearchableCatalogCharacteristic8,
                UseSearchableCatalogCharacteristic9 = withTasksDto.UseSearchableCatalogCharacteristic9,
                UseSearchableCatalogCharacteristic10 = withTasksDto.UseSearchableCatalogCharacteristic10,
                UseSearchableCatalogModule = withTasksDto.UseSearchableCatalogModule,
                UseSearchableCatalogProductGroup = withTasksDto.UseSearchableCatalogProductGroup,

                #region Custom collectable fields
                CollectCustomCollectableFreeTextFields = withTasksDto.CollectCustomCollectableFreeTextFields,
                CustomCollectableFreeTextField01Label = withTasksDto.CustomCollectableFreeTextField01Label,
                CustomCollectableFreeTextField02Label = withTasksDto.CustomCollectableFreeTextField02Label,
                CustomCollectableFreeTextField03Label = withTasksDto.CustomCollectableFreeTextField03Label,
                CustomCollectableFreeTextField04Label = withTasksDto.CustomCollectableFreeTextField04Label,
                CustomCollectableFreeTextField05Label = withTasksDto.CustomCollectableFreeTextField05Label,

                CollectCustomCollectableDropdownFields = withTasksDto.CollectCustomCollectableDropdownFields,
                CustomCollectableDropdownField01Label = withTasksDto.CustomCollectableDropdownField01Label,
                CustomCollectableDropdownField02Label = withTasksDto.CustomCollectableDropdownField02Label,
                CustomCollectableDropdownField03Label = withTasksDto.CustomCollectableDropdownField03Label,
                CustomCollectableDropdownField04Label = withTasksDto.CustomCollectableDropdownField04Label,
                CustomCollectableDropdownField05Label = withTasksDto.CustomCollectableDropdownField05Label,
                #endregion

                HidePromoNoteField = withTasksDto.HidePromoNoteField,

                CollectPricePerUnit = withTasksDto.CollectPricePerUnit,
                PricePerUnitRoundingError = withTasksDto.PricePerUnitRoundingError,

                PricePerUnitBaseVolume = withTasksDto.PricePerUnitBaseVolume,
                PricePerUnitCheckAppliesTo = withTasksDto.PricePerUnitCheckAppliesTo,
                ActionIfPricePerUnitVsPricePerPackageToMuchDifferent = withTasksDto.ActionIfPricePerUnitVsPricePerPackageToMuchDifferent,
                PricePerUnitIsMandatory = withTasksDto.PricePerUnitIsMandatory,

                #region Task collection number
                IsUsingTaskCollectionNumber = withTasksDto.IsUsingTaskCollectionNumber
                #endregion
                #endregion
            };
        }
    }
}
