/*
 * Adds photo capture and deletion, confirmation flags for validation warnings, and a set of
 * numeric fields to the task view model, each numeric field held both as typed text and as a
 * parsed nullable number. Pictures fill ten fixed file-name slots in order, and PictureCount is
 * the index of the next free slot. The take and delete commands move that count up or down, while
 * the active batch view model moves new files into its media folder or removes deleted ones. Each
 * numeric field pairs a text setter, which parses the input and sets an error message when parsing
 * fails, with a value setter that writes a formatted text back. Both setters write backing fields
 * directly, so neither triggers the other. Whether a field is collected at all is read from the
 * active batch view model, and is false when there is none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cenovka.CrossStack.Shared;
using mikonboard.shared.xapps;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        #region Strip facing types with 0 count before save

        /// <summary>
        /// Removes every facing view model whose ProjectFacingTypeId is null, empty or whitespace,
        /// and keeps the rest in their order.
        /// </summary>
        private void ClearEmptyFacingTypes()
        {
            // The matches are copied into a list first, so the removals below do not change the
            // collection while the Where query is still enumerating it.
            var f = CollectableFacingViewModels.Where(a => string.IsNullOrWhiteSpace(a.ProjectFacingTypeId)).ToList();
            foreach (var facing in f)
            {
                CollectableFacingViewModels.Remove(facing);
            }

        }

        #endregion

        #region Validation Confirm Properties

        /// <summary>
        /// Confirms the price-difference warning. As with the other Is...Confirmed flags below,
        /// setting the value it already holds does nothing, and only a real change raises a
        /// notification.
        /// </summary>
        public bool IsPriceDifferenceConfirmed
        {
            get { return _isPriceDifferenceConfirmed; }
            set
            {
                if (_isPriceDifferenceConfirmed == value)
                    return;

                _isPriceDifferenceConfirmed = value;

                RaisePropertyChanged("IsPriceDifferenceConfirmed");
            }
        }

        /// <summary>
        /// Confirms the warning raised when the expected price and the calculated promo price
        /// differ.
        /// </summary>
        public bool IsExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed
        {
            get { return _isExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed; }
            set
            {
                if (_isExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed == value)
                    return;

                _isExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed = value;

                RaisePropertyChanged("IsExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed");
            }
        }

        /// <summary>
        /// Confirms the warning raised when the non-promoted price and the calculated promo price
        /// differ.
        /// </summary>
        public bool IsNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed
        {
            get { return _isNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed; }
            set
            {
                if (_isNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed == value)
                    return;

                _isNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed = value;

                RaisePropertyChanged("IsNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed");
            }
        }


        /// <summary>
        /// Confirms the volume-difference warning. It is independent of CF_Volume and is never
        /// reset when the volume changes.
        /// </summary>
        public bool IsVolumeDifferenceConfirmed
        {
            get { return _isVolumeDifferenceConfirmed; }
            set
            {
                if (_isVolumeDifferenceConfirmed == value)
                    return;

                _isVolumeDifferenceConfirmed = value;

                RaisePropertyChanged("IsVolumeDifferenceConfirmed");
            }
        }

        /// <summary>
        /// Confirms the warning about a new item that has no picture.
        /// </summary>
        public bool IsRequireAtLeastOnePictureForNewItemConfirmed
        {
            get { return _isRequireAtLeastOnePictureForNewItemConfirmed; }
            set
            {
                if (_isRequireAtLeastOnePictureForNewItemConfirmed == value)
                    return;

                _isRequireAtLeastOnePictureForNewItemConfirmed = value;

                RaisePropertyChanged("IsRequireAtLeastOnePictureForNewItemConfirmed");
            }
        }

        /// <summary>
        /// Confirms the warning about categories that are not filled in.
        /// </summary>
        public bool IsRequireAllCategoriesConfirmed
        {
            get { return _isRequireAllCategoriesConfirmed; }
            set
            {
                if (_isRequireAllCategoriesConfirmed == value)
                    return;

                _isRequireAllCategoriesConfirmed = value;

                RaisePropertyChanged("IsRequireAllCategoriesConfirmed");
            }
        }

        /// <summary>
        /// Confirms the warning about missing promo values.
        /// </summary>
        public bool IsRequirePromoValuesConfirmed
        {
            get { return _isRequirePromoValuesConfirmed; }
            set
            {
                if (_isRequirePromoValuesConfirmed == value)
                    return;

                _isRequirePromoValuesConfirmed = value;

                RaisePropertyChanged("IsRequirePromoValuesConfirmed");
            }
        }



        /// <summary>
        /// Confirms the warning raised when the actual price is higher than the regular price.
        /// </summary>
        public bool IsActualBiggerThanRegularPriceConfirmed
        {
            get { return _isActualBiggerThanRegularPriceConfirmed; }
            set
            {
                if (_isActualBiggerThanRegularPriceConfirmed == value)
                    return;

                _isActualBiggerThanRegularPriceConfirmed = value;

                RaisePropertyChanged("IsActualBiggerThanRegularPriceConfirmed");
            }
        }



        #endregion

        #region Property [MandatoryPhotoFilePath]

        /// <summary>
        /// Kept out of JSON. Only the bare file name in CF_MandatoryImageFileName is serialized, so
        /// the full local path is not stored with the task.
        /// </summary>
        [JsonIgnore]
        public string MandatoryPhotoFilePath
        {
            get { return _mandatoryPhotoFilePath; }
            set
            {
                if (_mandatoryPhotoFilePath == value)
                    return;

                _mandatoryPhotoFilePath = value;
                // A null, empty or whitespace path clears the stored name to null. Any other path
                // keeps only its last segment, so a/b/photo.jpg stores photo.jpg.
                if (string.IsNullOrWhiteSpace(value))
                {
                    CF_MandatoryImageFileName = null;
                }
                else
                {
                    CF_MandatoryImageFileName = Path.GetFileName(value);
                }
                RaisePropertyChanged("MandatoryPhotoFilePath");
            }
        }

        /// <summary>
        /// Serialized explicitly and filled by the MandatoryPhotoFilePath setter. Setting it
        /// directly leaves MandatoryPhotoFilePath unchanged and raises no notification.
        /// </summary>
        [JsonProperty]

        public string CF_MandatoryImageFileName { get; set; }






        #endregion

        #region Custom Pictures & Timestamps


        #region TakePicture
        //Velka problematika s camerami je, ze pro urceni filename chceme pouzit task id, ktere je neznamo, dokud se taskViewModel nesave-neinsertuje poprve do SQLitu.

        public AsyncCommand TakePictureCommand => _takePicture ?? (_takePicture = new AsyncCommand(DoTakePictureAsync, CanTakePicture, true));


        /// <summary>
        /// With no MaxNumberOfImagesPerTask on the batch, or no active batch at all, the limit
        /// falls back to 10 pictures, one per CF_ImageFileName slot. With a limit set, the count
        /// must stay below that limit and below 10. A limit of 0 therefore blocks taking pictures.
        /// </summary>
        private bool CanTakePicture(object parameter)
        {
            // Worked cases: no batch, or no limit, with PictureCount 9 gives true and with 10
            // gives false. A limit of 3 with PictureCount 2 gives true and with 3 gives false. A
            // limit of 15 is still capped at 10.
            return ActiveBatchViewModel?.MaxNumberOfImagesPerTask==null ? PictureCount < 10 : (PictureCount < 10 && PictureCount < (ActiveBatchViewModel?.MaxNumberOfImagesPerTask??0) && ActiveBatchViewModel?.MaxNumberOfImagesPerTask!=null);
        }

        /// <summary>
        /// Comes from the active batch, and is false when there is no batch or its flag is null.
        /// </summary>
        public bool CanTakeAnyCustomPictures
        {
            get { return ActiveBatchViewModel?.CollectCustomImages ?? false; }

        }


        /// <summary>
        /// Requires a set MaxNumberOfImagesPerTask, so it is false with no active batch or no
        /// limit. Example: a limit of 4 with PictureCount 3 gives true, and with 4 gives false. The
        /// PictureCount setter raises the change notification for this name.
        /// </summary>
        public bool CanTakeMoreCustomPictures
        {
            get {
                return PictureCount < 10 && PictureCount < (ActiveBatchViewModel?.MaxNumberOfImagesPerTask ?? 0) && ActiveBatchViewModel?.MaxNumberOfImagesPerTask!=null;
            }

        }

        /// <summary>
        /// Recomputed from PictureCount, whose setter raises the change notification for this name.
        /// </summary>
        public bool IsDeleteLastPictureVisible => PictureCount > 0;

        private async Task DoTakePictureAsync(object parameter, System.Threading.CancellationToken cancellationToken)
        {
            // Builds a unique name from the task Id with colons turned into hyphens, the slot
            // index as two digits and a GUID without dashes. For Id T:7 and PictureCount 2 this
            // gives T-7_02_ followed by 32 hex digits and .jpg. Id must not be null, or Replace
            // throws.
            var fileName = $"{Id.Replace(":","-")}_{PictureCount:00}_{Guid.NewGuid().ToString("N")}.jpg";

            IMedia media = CrossMedia.Current;
            // Opens the camera through the Media plugin at medium size, without saving a copy to
            // the album, and requests fileName as the photo's name.
            var file = await media.TakePhotoAsync(new StoreCameraMediaOptions() { SaveToAlbum = false, Name = fileName, PhotoSize = PhotoSize.Medium }, new System.Threading.CancellationToken());
            // When the camera returns no file, nothing is stored and PictureCount stays as it was.
            if (file == null)
                return;

            // Awaited before any slot is written, so an exception while moving the file leaves the
            // slots and PictureCount unchanged. ActiveBatchViewModel must be non-null here.
            await ActiveBatchViewModel.MoveMediaIntoBatchMediaFolderAsync(file.Path);

            // PictureCount is the zero-based index of the next free slot: count 0 fills
            // CF_ImageFileName01 and count 8 fills CF_ImageFileName09. Any count of 9 or more
            // lands in the default branch and writes CF_ImageFileName10.
            switch (PictureCount)
            {
                case 0:
                    CF_ImageFileName01 = fileName;
                    break;
                case 1:
                    CF_ImageFileName02 = fileName;
                    break;
                case 2:
                    CF_ImageFileName03 = fileName;
                    break;
                case 3:
                    CF_ImageFileName04 = fileName;
                    break;
                case 4:
                    CF_ImageFileName05 = fileName;
                    break;
                case 5:
                    CF_ImageFileName06 = fileName;
                    break;
                case 6:
                    CF_ImageFileName07 = fileName;
                    break;
                case 7:
                    CF_ImageFileName08 = fileName;
                    break;
                case 8:
                    CF_ImageFileName09 = fileName;
                    break;
                default:
                    CF_ImageFileName10 = fileName;
                    break;
            }




            // Incrementing through the property, not the field, refreshes the info string,
            // CanTakeMoreCustomPictures, the delete visibility and both commands' can-execute
            // state. Example: after the first photo the count goes from 0 to 1, and
            // DeleteLastPictureCommand becomes executable.
            PictureCount = PictureCount + 1;
        }
        #endregion


        #region DeleteLastPicture

        /// <summary>
        /// Created on first access and then cached. The PictureCount setter reads this property, so
        /// the first count change also creates the command.
        /// </summary>
        public AsyncCommand DeleteLastPictureCommand => _DeleteLastPicture ?? (_DeleteLastPicture = new AsyncCommand(DoDeleteLastPictureAsync, CanDeleteLastPicture, true));


        /// <summary>
        /// Uses the same test as IsDeleteLastPictureVisible, so the command's state and the
        /// button's visibility agree.
        /// </summary>
        private bool CanDeleteLastPicture(object parameter)
        {
            return PictureCount > 0;
        }

        private async Task DoDeleteLastPictureAsync(object parameter, System.Threading.CancellationToken cancellationToken)
        {
            string fileNameToDelete = null;
            // The count points one past the last filled slot, so count n clears slot n. For count
            // 3, CF_ImageFileName03 is emptied and its name is kept for deleting the file. A count
            // above 10 matches no case, so nothing is cleared or deleted, yet the count is still
            // lowered below.
            switch (PictureCount)
            {
                case 0:
                    // Nothing has been taken yet, so the method returns before touching any file
                    // or the count.
                    return;
                case 1:
                    fileNameToDelete = CF_ImageFileName01;
                    CF_ImageFileName01 = null;
                    break;
                case 2:
                    fileNameToDelete = CF_ImageFileName02;
                    CF_ImageFileName02 = null;
                    break;
                case 3:
                    fileNameToDelete = CF_ImageFileName03;
                    CF_ImageFileName03 = null;
                    break;
                case 4:
                    fileNameToDelete = CF_ImageFileName04;
                    CF_ImageFileName04 = null;
                    break;
                case 5:
                    fileNameToDelete = CF_ImageFileName05;
                    CF_ImageFileName05 = null;
                    break;
                case 6:
                    fileNameToDelete = CF_ImageFileName06;
                    CF_ImageFileName06 = null;
                    break;
                case 7:
                    fileNameToDelete = CF_ImageFileName07;
                    CF_ImageFileName07 = null;
                    break;
                case 8:
                    fileNameToDelete = CF_ImageFileName08;
                    CF_ImageFileName08 = null;
                    break;
                case 9:
                    fileNameToDelete = CF_ImageFileName09;
                    CF_ImageFileName09 = null;
                    break;
                case 10:
                    fileNameToDelete = CF_ImageFileName10;
                    CF_ImageFileName10 = null;
                    break;
            }

            // An empty slot skips the file-system call, but the count is still lowered afterwards.
            if (!string.IsNullOrWhiteSpace(fileNameToDelete))
            {
                // The slot is cleared before this await. If the deletion throws, the name is
                // already gone while PictureCount keeps its old value. ActiveBatchViewModel must
                // be non-null here.
                await ActiveBatchViewModel.DeleteFileFromMediaFolderIfExistsAsync(fileNameToDelete);
            }

            // Keeps the count from going below zero. The case for 0 has already returned, so the
            // count is positive whenever this line is reached.
            if (PictureCount > 0)
            {
                PictureCount = PictureCount - 1;
            }
        }
        #endregion



        /// <summary>
        /// First of ten file-name slots, filled in order from 01 to 10. They are plain
        /// auto-properties that raise no notifications. After setting them directly, call
        /// RecalculatePictureCountFromFileNames so that PictureCount matches them again.
        /// </summary>
        public string CF_ImageFileName01 { get; set; }

        public string CF_ImageFileName02 { get; set; }

        public string CF_ImageFileName03 { get; set; }

        public string CF_ImageFileName04 { get; set; }

        public string CF_ImageFileName05 { get; set; }

        public string CF_ImageFileName06 { get; set; }

        public string CF_ImageFileName07 { get; set; }

        public string CF_ImageFileName08 { get; set; }

        public string CF_ImageFileName09 { get; set; }

        /// <summary>
        /// Last slot. When PictureCount is 9 or more, a new photo writes its name here and replaces
        /// any name already stored.
        /// </summary>
        public string CF_ImageFileName10 { get; set; }


        public bool TakeMandatoryImage { get; set; }


        #region Property [PictureCount]

        public int PictureCount
        {
            get { return _pictureCount; }
            set
            {
                if (_pictureCount == value)
                    return;

                // Everything after this line reacts to the new count. An equal value returns
                // above, so no notifications or command refreshes happen for it.
                _pictureCount = value;
                // The dependent members are notified before PictureCount itself, because each of
                // them is computed from the count.
                RaisePropertyChangedByName("PictureCountInfoString");
                RaisePropertyChangedByName("CanTakeMoreCustomPictures");
                RaisePropertyChangedByName("IsDeleteLastPictureVisible");
                // Both commands' can-execute tests read the count. Reading the command properties
                // here also creates them if they do not exist yet.
                TakePictureCommand.RaiseCanExecuteChanged(this);
                DeleteLastPictureCommand.RaiseCanExecuteChanged(this);
                RaisePropertyChanged("PictureCount");
            }
        }


        /// <summary>
        /// Returns the number of filled slots before the first empty one, scanning from 01 to 10,
        /// and ignores any slot after a gap. Example: 01 and 02 set, 03 empty and 04 set gives 2,
        /// so the next photo is written into slot 03.
        /// </summary>
        private int GetPictureCountFromImageFilenames()
        {
            if (string.IsNullOrWhiteSpace(CF_ImageFileName01)) return 0;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName02)) return 1;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName03)) return 2;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName04)) return 3;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName05)) return 4;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName06)) return 5;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName07)) return 6;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName08)) return 7;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName09)) return 8;
            else
            if (string.IsNullOrWhiteSpace(CF_ImageFileName10)) return 9;
            else return 10;
        }
        /// <summary>
        /// MUST BE CALLED AFTER PICTURE FILE NAMES HAS BEEN SET !!!!!!!!!!!!! and at correct order
        /// </summary>
        /// <param name="notifyChanged"></param>
        protected void RecalculatePictureCountFromFileNames(bool notifyChanged = true)
        {

            // With notifyChanged false, only the backing field changes. No property notifications
            // are raised and neither command re-checks whether it can run.
            if (notifyChanged)
            {
                // Goes through the setter, which raises nothing when the recomputed count equals
                // the current one.
                PictureCount = GetPictureCountFromImageFilenames();

            }
            else
            {
                _pictureCount = GetPictureCountFromImageFilenames();                    
            }
           
        }

        #endregion

        /// <summary>
        /// Shows the count and the batch limit, for example 3/5. With no active batch or no limit,
        /// the part after the slash is empty, giving 3/.
        /// </summary>
        public string PictureCountInfoString => PictureCount + "/" + (ActiveBatchViewModel?.MaxNumberOfImagesPerTask);

        #endregion

        #region CF_NoOfFacings

        //visibility bude podle active batch nastavene hodnoty
        public bool CollectNoOfFacings => ActiveBatchViewModel?.CollectNoOfFacings ?? false;

        /// <summary>
        /// Text entry for the facings count. The user's text is always stored as typed.
        /// int.TryParse uses the current culture, and null, empty or non-integer text sets the
        /// error message and makes CF_NoOfFacings null.
        /// </summary>
        public string CF_NoOfFacingsString
        {
            get { return _CF_NoOfFacingsString; }
            set
            {
                if (_CF_NoOfFacingsString == value)
                    return;

                _CF_NoOfFacingsString = value;

                // Example: 12 sets CF_NoOfFacings to 12 and clears the error, while 1.5 or abc
                // sets the error and the number to null.
                if (!int.TryParse(value, out var parsed))
                {
                    _CF_NoOfFacingsConversionError = "Invalid value - must be an integer!";
                    _CF_NoOfFacings = null;
                }
                else
                {
                    _CF_NoOfFacingsConversionError = null;
                    _CF_NoOfFacings = parsed;
                }

                // Only backing fields were written, so the number setter's text write-back never
                // runs and cannot replace what the user typed. All three bindings are then told
                // about the change.
                RaisePropertyChanged("CF_NoOfFacingsString");
                RaisePropertyChangedByName("CF_NoOfFacingsConversionError");
                RaisePropertyChangedByName("CF_NoOfFacings");
            }
        }

        public string CF_NoOfFacingsConversionError
        {
            get { return _CF_NoOfFacingsConversionError; }
            set
            {
                if (_CF_NoOfFacingsConversionError == value)
                    return;

                _CF_NoOfFacingsConversionError = value;

                RaisePropertyChanged("CF_NoOfFacingsConversionError");
            }
        }

        /// <summary>
        /// Setting the number replaces the text with its default string form and clears any error.
        /// Null becomes an empty string, because a null int? formats as empty.
        /// </summary>
        public int? CF_NoOfFacings
        {
            get { return _CF_NoOfFacings; }
            set
            {
                if (_CF_NoOfFacings == value)
                    return;

                _CF_NoOfFacings = value;
                _CF_NoOfFacingsString = value.ToString();
                _CF_NoOfFacingsConversionError = null;

                RaisePropertyChanged("CF_NoOfFacings");
                RaisePropertyChangedByName("CF_NoOfFacingsConversionError");
                RaisePropertyChangedByName("CF_NoOfFacingsString");
            }
        }
        #endregion

        #region CF_ShelfNo

        //visibility bude podle active batch nastavene hodnoty
        public bool CollectShelfNo => ActiveBatchViewModel?.CollectShelfNo ?? false;

        /// <summary>
        /// Follows the same parse-and-store flow as the facings text. Entering 4 sets CF_ShelfNo to
        /// 4 with no error, and entering 4a sets the error and makes CF_ShelfNo null.
        /// </summary>
        public string CF_ShelfNoString
        {
            get { return _CF_ShelfNoString; }
            set
            {
                if (_CF_ShelfNoString == value)
                    return;

                _CF_ShelfNoString = value;

                if (!int.TryParse(value, out var parsed))
                {
                    _CF_ShelfNoConversionError = "Invalid value - must be an integer!";
                    _CF_ShelfNo = null;
                }
                else
                {
                    _CF_ShelfNoConversionError = null;
                    _CF_ShelfNo = parsed;
                }

                RaisePropertyChanged("CF_ShelfNoString");
                RaisePropertyChangedByName("CF_ShelfNoConversionError");
                RaisePropertyChangedByName("CF_ShelfNo");
            }
        }

        public string CF_ShelfNoConversionError
        {
            get { return _CF_ShelfNoConversionError; }
            set
            {
                if (_CF_ShelfNoConversionError == value)
                    return;

                _CF_ShelfNoConversionError = value;

                RaisePropertyChanged("CF_ShelfNoConversionError");
            }
        }

        public int? CF_ShelfNo
        {
            get { return _CF_ShelfNo; }
            set
            {
                if (_CF_ShelfNo == value)
                    return;

                _CF_ShelfNo = value;
                _CF_ShelfNoString = value.ToString();
                // The error is cleared through its property, which raises its own notification
                // only when the error actually changes.
                CF_ShelfNoConversionError = null;

                RaisePropertyChanged("CF_ShelfNo");
                RaisePropertyChangedByName("CF_ShelfNoString");
            }
        }
        #endregion



        #region CF_RegalNo

        //visibility bude podle active batch nastavene hodnoty
        public bool CollectRegalNo => ActiveBatchViewModel?.CollectRegalNo ?? false;

        /// <summary>
        /// Same flow for the regal number: integer text sets CF_RegalNo and clears the error, and
        /// anything else sets the error and makes CF_RegalNo null.
        /// </summary>
        public string CF_RegalNoString
        {
            get { return _CF_RegalNoString; }
            set
            {
                if (_CF_RegalNoString == value)
                    return;

                _CF_RegalNoString = value;

                if (!int.TryParse(value, out var parsed))
                {
                    _CF_RegalNoConversionError = "Invalid value - must be an integer!";
                    _CF_RegalNo = null;
                }
                else
                {
                    _CF_RegalNoConversionError = null;
                    _CF_RegalNo = parsed;
                }

                RaisePropertyChanged("CF_RegalNoString");
                RaisePropertyChangedByName("CF_RegalNoConversionError");
                RaisePropertyChangedByName("CF_RegalNo");
            }
        }

        public string CF_RegalNoConversionError
        {
            get { return _CF_RegalNoConversionError; }
            set
            {
                if (_CF_RegalNoConversionError == value)
                    return;

                _CF_RegalNoConversionError = value;

                RaisePropertyChanged("CF_RegalNoConversionError");
            }
        }

        public int? CF_RegalNo
        {
            get { return _CF_RegalNo; }
            set
            {
                if (_CF_RegalNo == value)
                    return;

                _CF_RegalNo = value;
                _CF_RegalNoString = value.ToString();
                // Clearing the error here also discards a parse error left by earlier typed text,
                // because the text is replaced on the line above.
                CF_RegalNoConversionError = null;

                RaisePropertyChanged("CF_RegalNo");
                RaisePropertyChangedByName("CF_RegalNoString");
            }
        }
        #endregion


        #region CF_NoOfLinearMetersOfShelf

        public bool CollectNoOfLinearMetersOfShelf => ActiveBatchViewModel?.CollectNoOfLinearMetersOfShelf ?? false;

        /// <summary>
        /// Parsed with double.TryParse under the current culture, so the decimal separator that is
        /// accepted depends on the device settings. Failed input keeps the text and makes the
        /// number null.
        /// </summary>
        public string CF_NoOfLinearMetersOfShelfString
        {
            get { return _CF_NoOfLinearMetersOfShelfString; }
            set
            {
                if (_CF_NoOfLinearMetersOfShelfString == value)
                    return;

                _CF_NoOfLinearMetersOfShelfString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_NoOfLinearMetersOfShelfConversionError = "Invalid value - must be an double!";
                    _CF_NoOfLinearMetersOfShelf = null;
                }
                else
                {
                    _CF_NoOfLinearMetersOfShelfConversionError = null;
                    _CF_NoOfLinearMetersOfShelf = parsed;
                }

                RaisePropertyChanged("CF_NoOfLinearMetersOfShelfString");
                RaisePropertyChangedByName("CF_NoOfLinearMetersOfShelfConversionError");
                RaisePropertyChangedByName("CF_NoOfLinearMetersOfShelf");
            }
        }

        public string CF_NoOfLinearMetersOfShelfConversionError
        {
            get { return _CF_NoOfLinearMetersOfShelfConversionError; }
            set
            {
                if (_CF_NoOfLinearMetersOfShelfConversionError == value)
                    return;

                _CF_NoOfLinearMetersOfShelfConversionError = value;

                RaisePropertyChanged("CF_NoOfLinearMetersOfShelfConversionError");
            }
        }

        public double? CF_NoOfLinearMetersOfShelf
        {
            get { return _CF_NoOfLinearMetersOfShelf; }
            set
            {
                // Null to null counts as no change. Two values closer than DoubleComparisonEpsilon
                // also count as equal. With an epsilon of 0.001, for example, changing 2.5 to
                // 2.5004 raises nothing and keeps the old value and text.
                if (!value.HasValue && !_CF_NoOfLinearMetersOfShelf.HasValue)
                    return;
                if(value.HasValue && _CF_NoOfLinearMetersOfShelf.HasValue && Math.Abs(_CF_NoOfLinearMetersOfShelf.Value-value.Value)<this.DoubleComparisonEpsilon)
                    return;

                _CF_NoOfLinearMetersOfShelf = value;
                // The text is rebuilt in the current culture's default format, so 2.50 entered
                // elsewhere shows as 2.5 after the value is set through this property.
                _CF_NoOfLinearMetersOfShelfString = value.ToString();
                CF_NoOfLinearMetersOfShelfConversionError = null;

                RaisePropertyChanged("CF_NoOfLinearMetersOfShelf");
                RaisePropertyChangedByName("CF_NoOfLinearMetersOfShelfString");
            }
        }
        #endregion

        #region CF_Calibre

        public bool CollectCalibre => ActiveBatchViewModel?.CollectCalibre ?? false;

        /// <summary>
        /// Same double parsing as the shelf meters. The text is kept as typed, and a failed parse
        /// sets the error and makes CF_Calibre null.
        /// </summary>
        public string CF_CalibreString
        {
            get { return _CF_CalibreString; }
            set
            {
                if (_CF_CalibreString == value)
                    return;

                _CF_CalibreString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_CalibreConversionError = "Invalid value - must be an double!";
                    _CF_Calibre = null;
                }
                else
                {
                    _CF_CalibreConversionError = null;
                    _CF_Calibre = parsed;
                }

                RaisePropertyChanged("CF_CalibreString");
                RaisePropertyChangedByName("CF_CalibreConversionError");
                RaisePropertyChangedByName("CF_Calibre");
            }
        }

        public string CF_CalibreConversionError
        {
            get { return _CF_CalibreConversionError; }
            set
            {
                if (_CF_CalibreConversionError == value)
                    return;

                _CF_CalibreConversionError = value;

                RaisePropertyChanged("CF_CalibreConversionError");
            }
        }

        /// <summary>
        /// Uses the same null and epsilon equality rules as the other double fields. A real change
        /// rewrites the text and clears the error.
        /// </summary>
        public double? CF_Calibre
        {
            get { return _CF_Calibre; }
            set
            {
                if (!value.HasValue && !_CF_Calibre.HasValue)
                    return;
                if (value.HasValue && _CF_Calibre.HasValue && Math.Abs(_CF_Calibre.Value - value.Value) < this.DoubleComparisonEpsilon)
                    return;

                _CF_Calibre = value;
                _CF_CalibreString = value.ToString();
                CF_CalibreConversionError = null;

                RaisePropertyChanged("CF_Calibre");
                RaisePropertyChangedByName("CF_CalibreString");
            }
        }
        #endregion


        #region CF_CalibreFreeText

        public bool CollectCalibreFreeText => ActiveBatchViewModel?.CollectCalibreFreeText ?? false;

        /// <summary>
        /// Free text with no parsing and no error state. Whether it is collected is decided by
        /// CollectCalibreFreeText.
        /// </summary>
        public string CF_CalibreFreeText
        {
            get { return _cfCalibreFreeText; }
            set
            {
                if (_cfCalibreFreeText == value)
                    return;

                _cfCalibreFreeText = value;
                
                RaisePropertyChanged("CF_CalibreFreeText");
            }
        }

        #endregion

        #region  Dimensions, Size

        /// <summary>
        /// A single batch flag governs width, height and length together.
        /// </summary>
        public bool CollectDimensions => ActiveBatchViewModel?.CollectDimensions ?? false;


        /// <summary>
        /// The width text is parsed as a double under the current culture. A failure keeps the
        /// text, sets the error and makes CF_Width null.
        /// </summary>
        public string CF_WidthString
        {
            get { return _CF_WidthString; }
            set
            {
                if (_CF_WidthString == value)
                    return;

                _CF_WidthString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_WidthConversionError = "Invalid value - must be an double!";
                    _CF_Width = null;
                }
                else
                {
                    _CF_WidthConversionError = null;
                    _CF_Width = parsed;
                }

                RaisePropertyChanged("CF_WidthString");
                RaisePropertyChangedByName("CF_WidthConversionError");
                RaisePropertyChangedByName("CF_Width");
            }
        }

        public string CF_WidthConversionError
        {
            get { return _CF_WidthConversionError; }
            set
            {
                if (_CF_WidthConversionError == value)
                    return;

                _CF_WidthConversionError = value;

                RaisePropertyChanged("CF_WidthConversionError");
            }
        }

        /// <summary>
        /// Values within DoubleComparisonEpsilon of the current width are ignored, and so is null
        /// when the width is already null.
        /// </summary>
        public double? CF_Width
        {
            get { return _CF_Width; }
            set
            {
                if (!value.HasValue && !_CF_Width.HasValue)
                    return;
                if (value.HasValue && _CF_Width.HasValue && Math.Abs(_CF_Width.Value - value.Value) < this.DoubleComparisonEpsilon)
                    return;

                _CF_Width = value;
                _CF_WidthString = value.ToString();
                CF_WidthConversionError = null;

                RaisePropertyChanged("CF_Width");
                RaisePropertyChangedByName("CF_WidthString");
            }
        }

        /// <summary>
        /// The height text follows the same parse rules as width, and failures leave CF_Height null
        /// with an error message.
        /// </summary>
        public string CF_HeightString
        {
            get { return _CF_HeightString; }
            set
            {
                if (_CF_HeightString == value)
                    return;

                _CF_HeightString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_HeightConversionError = "Invalid value - must be an double!";
                    _CF_Height = null;
                }
                else
                {
                    _CF_HeightConversionError = null;
                    _CF_Height = parsed;
                }

                RaisePropertyChanged("CF_HeightString");
                RaisePropertyChangedByName("CF_HeightConversionError");
                RaisePropertyChangedByName("CF_Height");
            }
        }

        public string CF_HeightConversionError
        {
            get { return _CF_HeightConversionError; }
            set
            {
                if (_CF_HeightConversionError == value)
                    return;

                _CF_HeightConversionError = value;

                RaisePropertyChanged("CF_HeightConversionError");
            }
        }

        /// <summary>
        /// Uses the same equality rules as width. A real change writes the formatted text back and
        /// clears the height error.
        /// </summary>
        public double? CF_Height
        {
            get { return _CF_Height; }
            set
            {
                if (!value.HasValue && !_CF_Height.HasValue)
                    return;
                if (value.HasValue && _CF_Height.HasValue && Math.Abs(_CF_Height.Value - value.Value) < this.DoubleComparisonEpsilon)
                    return;

                _CF_Height = value;
                _CF_HeightString = value.ToString();
                CF_HeightConversionError = null;

                RaisePropertyChanged("CF_Height");
                RaisePropertyChangedByName("CF_HeightString");
            }
        }

        /// <summary>
        /// The length text follows the same parse rules. Here the value is notified before the
        /// error, which only changes the order of the events.
        /// </summary>
        public string CF_LengthString
        {
            get { return _CF_LengthString; }
            set
            {
                if (_CF_LengthString == value)
                    return;

                _CF_LengthString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_LengthConversionError = "Invalid value - must be an double!";
                    _CF_Length = null;
                }
                else
                {
                    _CF_LengthConversionError = null;
                    _CF_Length = parsed;
                }

                RaisePropertyChanged("CF_LengthString");
                RaisePropertyChangedByName("CF_Length");
                RaisePropertyChangedByName("CF_LengthConversionError");
            }
        }
       
        public string CF_LengthConversionError
        {
            get { return _CF_LengthConversionError; }
            set
            {
                if (_CF_LengthConversionError == value)
                    return;

                _CF_LengthConversionError = value;

                RaisePropertyChanged("CF_LengthConversionError");
            }
        }

        /// <summary>
        /// Setting null when a length exists clears it and sets the text to empty.
        /// </summary>
        public double? CF_Length
        {
            get { return _CF_Length; }
            set
            {
                if (!value.HasValue && !_CF_Length.HasValue)
                    return;
                if (value.HasValue && _CF_Length.HasValue && Math.Abs(_CF_Length.Value - value.Value) < this.DoubleComparisonEpsilon)
                    return;


                _CF_Length = value;
                _CF_LengthString = value.ToString();
                CF_LengthConversionError = null;

                RaisePropertyChanged("CF_Length");
                RaisePropertyChangedByName("CF_LengthString");
            }
        }

        /// <summary>
        /// A separate batch flag from CollectDimensions, so size can be collected without width,
        /// height and length.
        /// </summary>
        public bool CollectSize => ActiveBatchViewModel?.CollectSize ?? false;

        /// <summary>
        /// The size text is parsed as a double. A failure keeps the text, sets the error and makes
        /// CF_Size null.
        /// </summary>
        public string CF_SizeString
        {
            get { return _CF_SizeString; }
            set
            {
                if (_CF_SizeString == value)
                    return;

                _CF_SizeString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_SizeConversionError = "Invalid value - must be an double!";
                    _CF_Size = null;
                }
                else
                {
                    _CF_SizeConversionError = null;
                    _CF_Size = parsed;
                }

                RaisePropertyChanged("CF_SizeString");
                RaisePropertyChangedByName("CF_Size");
                RaisePropertyChangedByName("CF_SizeConversionError");
            }
        }

        public string CF_SizeConversionError
        {
            get { return _CF_SizeConversionError; }
            set
            {
                if (_CF_SizeConversionError == value)
                    return;

                _CF_SizeConversionError = value;

                RaisePropertyChanged("CF_SizeConversionError");
            }
        }

        /// <summary>
        /// Same null and epsilon equality rules as the dimensions. A real change writes the text
        /// back and clears the size error.
        /// </summary>
        public double? CF_Size
        {
            get { return _CF_Size; }
            set
            {
                if (!value.HasValue && !_CF_Size.HasValue)
                    return;
                if (value.HasValue && _CF_Size.HasValue && Math.Abs(_CF_Size.Value - value.Value) < this.DoubleComparisonEpsilon)
                    return;


                _CF_Size = value;
                _CF_SizeString = value.ToString();
                CF_SizeConversionError = null;

                RaisePropertyChanged("CF_Size");
                RaisePropertyChangedByName("CF_SizeString");
            }
        }

        /// <summary>
        /// Unit text stored next to CF_Size. It is neither parsed nor checked against the number.
        /// </summary>
        public string CF_SizeUnit
        {
            get { return _cfSizeUnit; }
            set
            {
                if (_cfSizeUnit == value)
                    return;

                _cfSizeUnit = value;

                RaisePropertyChanged("CF_SizeUnit");
            }
        }

        #endregion

        #region CF_Volume

        /// <summary>
        /// Whether volume is collected is read from the batch, and is false with no active batch.
        /// </summary>
        public bool CollectVolume => ActiveBatchViewModel?.CollectVolume ?? false;

        /// <summary>
        /// Unlike the other numeric texts, each change of the volume text also reruns validation
        /// and refreshes AddZerosToVolumeCommand.
        /// </summary>
        public string CF_VolumeString
        {
            get { return _CF_VolumeString; }
            set
            {
                if (_CF_VolumeString == value)
                    return;

                _CF_VolumeString = value;

                if (!double.TryParse(value, out var parsed))
                {
                    _CF_VolumeConversionError = "Invalid value - must be a double!";
                    _CF_Volume = null;
                }
                else
                {
                    _CF_VolumeConversionError = null;
                    _CF_Volume = parsed;
                }

                RaisePropertyChanged("CF_VolumeString");
                RaisePropertyChangedByName("CF_VolumeConversionError");
                RaisePropertyChangedByName("CF_Volume");

                // Runs even when parsing failed and CF_Volume has just become null, so validity
                // always matches the current text.
                RecalculateIsValid(true);

                // Asks AddZerosToVolumeCommand to re-check its can-execute state after every edit
                // of the volume text.
                AddZerosToVolumeCommand.RaiseCanExecuteChanged(this);
            }
        }

        public string CF_VolumeConversionError
        {
            get { return _CF_VolumeConversionError; }
            set
            {
                if (_CF_VolumeConversionError == value)
                    return;

                _CF_VolumeConversionError = value;

                RaisePropertyChanged("CF_VolumeConversionError");
            }
        }

        public double? CF_Volume
        {
            get { return _CF_Volume; }
            set
            {
                if (!value.HasValue && !_CF_Volume.HasValue)
                    return;
                if (value.HasValue && _CF_Volume.HasValue && Math.Abs(_CF_Volume.Value - value.Value) < this.DoubleComparisonEpsilon)
                    return;

                _CF_Volume = value;
                _CF_VolumeString = value.ToString();
                // A zero volume is shown as 0000 instead of 0, and that text parses back to 0 in
                // the text setter. Null is not equal to 0, so null takes the other branch and
                // gives an empty string. For example, setting CF_Volume from 1.5 to 0 shows 0000.
                if (value == 0)
                {
                    _CF_VolumeString = "0000";
                }
                else
                {
                    _CF_VolumeString = value.ToString();
                }
                // The error is cleared through its property so that it raises its own
                // notification. Validity is then recomputed before the value and text
                // notifications are raised.
                CF_VolumeConversionError = null;

                RecalculateIsValid(true);

                RaisePropertyChanged("CF_Volume");
                RaisePropertyChangedByName("CF_VolumeString");
            }
        }

        /// <summary>
        /// Unit text stored next to CF_Volume. It is not validated, and changing it does not rerun
        /// RecalculateIsValid.
        /// </summary>
        public string CF_VolumeUnit
        {
            get { return _cfVolumeUnit; }
            set
            {
                if (_cfVolumeUnit == value)
                    return;

                _cfVolumeUnit = value;

                RaisePropertyChanged("CF_VolumeUnit");
            }
        }

        #endregion

        #region CF_PackageType_Free_Text
        /// <summary>
        /// Only the batch flag is exposed here, and it is false when there is no active batch.
        /// </summary>
        public bool CollectPackageTypeFreeText => ActiveBatchViewModel?.CollectPackageTypeFreeText ?? false;

        #endregion


    }
}
