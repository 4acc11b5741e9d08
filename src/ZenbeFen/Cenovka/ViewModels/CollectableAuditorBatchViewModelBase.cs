/*
 * Holds the basket, store and project fields of an auditor batch, plus server timestamps and
 * upload flags, as plain auto-properties with no change notification. Two computed properties
 * build display text from translated format strings each time they are read.
 */
using Cenovka.Model;
using Cenovka.Utilities;
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels
{
    public class CollectableAuditorBatchViewModelBase : ViewModelBase
    {
        public string? Id { get; set; } = null;

        public string? BasketName { get; set; } = null;

        /// <summary>
        /// Passes BasketName, the formatted suffix and ProjectName as format arguments 0, 1 and 2
        /// of the translated "BasketAndProject" text.
        /// </summary>
        public string BasketLongName{ get {
            string basketAndProjectFormat = Translator.GetText("BasketAndProject");

            string labelSuffix = ApplicationLabelSuffix;
            // A non-blank suffix gets a separator, so "North" becomes " - North"; a null or blank
            // suffix is passed on unchanged.
            if (!String.IsNullOrWhiteSpace(labelSuffix))
            {
                labelSuffix = $" - {ApplicationLabelSuffix ?? ""}";
            }

            return String.Format(basketAndProjectFormat, BasketName, labelSuffix, ProjectName);
        }
        }

        public string? StoreName { get; set; } = null;

        public string? StoreAddress { get; set; } = null;

        public string? StoreRegion { get; set; } = null;        

        /// <summary>
        /// Passes StoreAddress and StoreRegion as format arguments 0 and 1 of the translated
        /// "StoreAddress" text.
        /// </summary>
        public string StoreLongAddress { get {
                
                string storeAddressFormat = Translator.GetText("StoreAddress");
                
                return String.Format(storeAddressFormat, StoreAddress, StoreRegion);
        }
        }

        public string? ProjectName { get; set; } = null;

        public string? ApplicationLabelSuffix { get; set; } = null;

        public DateTimeOffset? ServerGeneratedAt { get; set; }
        public DateTimeOffset? ServerDownloadedAt { get; set; }
        public DateTimeOffset? ServerCompletedAt { get; set; }
        public DateTimeOffset? ServerClosedAt { get; set; }

        public DateTimeOffset? ServerActivatedAt { get; set; }

        public DateTimeOffset? RequestedEndTime { get; set; }

        public DateTimeOffset? StartTime { get; set; }

        public DateTimeOffset? FieldworkStart { get; set; }
        public bool EnableUploadImagesVia3G { get; set; }

        public bool WasChangedSinceLastUpload { get; set; }
        public bool ShowSyncedBatchTick { get; set; }

        public bool ShowTickAndImagesNotUploaded { get; set; }
    }
}
