using Cenovka.Utilities;

namespace Cenovka.ViewModels;

/// <summary>
/// One row of the batch task list. It carries only the task columns the list query selects; the
/// full task is loaded into a TaskViewModel when the row is opened.
/// </summary>
public class TaskBasicInfoViewModel : ViewModelWithSearchableTokensBase
{
    private DateTimeOffset? _cfCompletedAt;
    private bool? _cfWasSkipped;
    private bool? _cfIsPromoPrice;
    private int? _cfTaskCollectionNumber;
    private bool _isTaskCollectionNumberVisible;

    public string Id { get; set; }
    public string AuditorBatchId { get; set; }

    /// <summary>
    /// Gives the row its batch settings (display switches, search options) and the commands its
    /// swipe items bind to.
    /// </summary>
    public ActiveBatchViewModel ActiveBatchViewModel { get; set; }

    public string SkuPrimaryEan { get; set; }
    public string SkuOtherEans { get; set; }
    public string SkuNote { get; set; }
    public string SkuDescription { get; set; }
    public string SkuUnit { get; set; }
    public int? SkuExpectedPrice { get; set; }
    public int? SkuActualPrice { get; set; }
    public int? SkuRegularPrice { get; set; }
    public string SkuSupplierName { get; set; }
    public string SkuCategoryL3 { get; set; }
    public double? SkuVolume { get; set; }
    public int? BatchInsertOrderIndex { get; set; }

    public string CF_CreatedBy { get; set; }
    public string CF_CompletedBy { get; set; }
    public DateTimeOffset? CF_CreatedAt { get; set; }
    public bool? CF_IsCreatedByAuditorApp { get; set; }
    public string CF_CompletedByApplicationVersion { get; set; }
    public string CF_Description { get; set; }
    public string CF_EAN { get; set; }

    public DateTimeOffset? CF_CompletedAt
    {
        get => _cfCompletedAt;
        set
        {
            if (_cfCompletedAt == value)
                return;
            _cfCompletedAt = value;
            RaisePropertyChanged();
            RaisePropertyChangedByName(nameof(CollectionStatus));
        }
    }

    public bool? CF_WasSkipped
    {
        get => _cfWasSkipped;
        set
        {
            if (_cfWasSkipped == value)
                return;
            _cfWasSkipped = value;
            RaisePropertyChanged();
            RaisePropertyChangedByName(nameof(CollectionStatus));
        }
    }

    public bool? CF_IsPromoPrice
    {
        get => _cfIsPromoPrice;
        set
        {
            if (_cfIsPromoPrice == value)
                return;
            _cfIsPromoPrice = value;
            RaisePropertyChanged();
        }
    }

    public int? CF_TaskCollectionNumber
    {
        get => _cfTaskCollectionNumber;
        set
        {
            if (_cfTaskCollectionNumber == value)
                return;
            _cfTaskCollectionNumber = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Set by the code that loads or updates the list, from the number and the batch's
    /// IsUsingTaskCollectionNumber.
    /// </summary>
    public bool IsTaskCollectionNumberVisible
    {
        get => _isTaskCollectionNumberVisible;
        set
        {
            if (_isTaskCollectionNumberVisible == value)
                return;
            _isTaskCollectionNumberVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Same rule as the repository's task state query: no completion time means open, a completion
    /// time with CF_WasSkipped true means skipped, any other completion time means completed.
    /// </summary>
    public TaskCollectionStatus CollectionStatus =>
        CF_CompletedAt == null ? TaskCollectionStatus.Incomplete
        : CF_WasSkipped == true ? TaskCollectionStatus.Skipped
        : TaskCollectionStatus.Completed;

    /// <summary>
    /// The description, followed by volume and unit when the batch shows them.
    /// </summary>
    public string SkuDescriptionVolumeUnit =>
        ActiveBatchViewModel?.ShowVolumeAndUnit == true && SkuVolume.HasValue
            ? $"{SkuDescription} {SkuVolume} {SkuUnit}".TrimEnd()
            : SkuDescription;

    public string SkuNoteAndEan =>
        string.Join(" ", new[] { SkuNote, SkuPrimaryEan }.Where(a => !string.IsNullOrWhiteSpace(a)));

    /// <summary>
    /// Call after the row is loaded or its values were updated and ActiveBatchViewModel is set.
    /// Free items have no SKU data, so they show what the auditor entered, as a TaskViewModel does.
    /// </summary>
    public void RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated()
    {
        if (CF_IsCreatedByAuditorApp.GetValueOrDefault())
        {
            if (string.IsNullOrWhiteSpace(SkuDescription))
                SkuDescription = "[*Free Item]: " + (CF_Description ?? CF_EAN);

            if (string.IsNullOrWhiteSpace(SkuPrimaryEan))
                SkuPrimaryEan = CF_EAN;
        }

        RecalculateSearchableTokens(false);

        RaisePropertyChangedByName(nameof(SkuDescriptionVolumeUnit));
        RaisePropertyChangedByName(nameof(SkuNoteAndEan));
        RaisePropertyChangedByName(nameof(CollectionStatus));
    }

    /// <summary>
    /// Same tokens as TaskViewModel, so the list finds a task by the same words and EANs.
    /// </summary>
    protected override void RecalculateSearchableTokens(bool notifyChanged = true)
    {
        List<string> tokensSkuDescription = SkuDescription.TokenizeStringToUpperCaseOrEmptyDefault().ToList();
        List<string> tokensSkuEan = SkuPrimaryEan.TokenizeStringToUpperCaseOrEmptyDefault().Select(a => a.TrimStart('0')).ToList();

        if (ActiveBatchViewModel?.SearchOtherEans == true)
        {
            tokensSkuEan.AddRange(SkuOtherEans.TokenizeStringToUpperCaseOrEmptyDefault().Select(a => a.TrimStart('0')));
        }
        SetSearchableTokens(tokensSkuDescription, tokensSkuEan, notifyChanged, ActiveBatchViewModel?.MatchOnlyExactEAN);
    }
}
