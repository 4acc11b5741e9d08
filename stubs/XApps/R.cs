// A stand-in for the app maker's framework (mikonboard.shared.xapps.ResourceFiles), written from its
// callers in src/ZenbeFen: names of the resource keys the app hands to ITranslatorService.GetText.
namespace mikonboard.shared.xapps.ResourceFiles
{
    /// <summary>Each constant's value is its own name, the key of the text in the app's resources.</summary>
    public static class R
    {
        public const string AllUnsavedChangesForSkuWillBeLost = nameof(AllUnsavedChangesForSkuWillBeLost);
        public const string Cancel = nameof(Cancel);
        public const string ChangeDescription = nameof(ChangeDescription);
        public const string ChangeEAN = nameof(ChangeEAN);
        public const string CopyCategoriesFromPreviousTask = nameof(CopyCategoriesFromPreviousTask);
        public const string CopyFacingTypeAndLocation = nameof(CopyFacingTypeAndLocation);
        public const string CopyValuesFromPreviousTask = nameof(CopyValuesFromPreviousTask);
        public const string KeepChosenFilters = nameof(KeepChosenFilters);
        public const string No = nameof(No);
        public const string NoCameraAvailableToTakePicture = nameof(NoCameraAvailableToTakePicture);
        public const string NoCameraUnable = nameof(NoCameraUnable);
        public const string Ok = nameof(Ok);
        public const string SkipTheTaskWithData = nameof(SkipTheTaskWithData);
        public const string StopCopyingCategoriesFromPreviousTask = nameof(StopCopyingCategoriesFromPreviousTask);
        public const string StopCopyingValues = nameof(StopCopyingValues);
        public const string Sure = nameof(Sure);
        public const string SureCannotFindSubstitute = nameof(SureCannotFindSubstitute);
        public const string UnsavedChagesWillBeLost = nameof(UnsavedChagesWillBeLost);
        public const string Yes = nameof(Yes);
    }
}
