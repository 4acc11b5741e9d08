using Cenovka.Utilities;

namespace Cenovka.ViewModels;

/// <summary>
/// One level-3 category offered by the task list filter; the first entry of the list stands for
/// tasks without a category.
/// </summary>
public class TaskCategoryViewModel : ViewModelWithSearchableTokensBase
{
    private string _categoryDisplayName;
    private bool _isCompleted;

    public string CategoryDisplayName
    {
        get => _categoryDisplayName;
        set
        {
            if (_categoryDisplayName == value)
                return;
            _categoryDisplayName = value;
            RecalculateSearchableTokens();
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// True for the entry that matches tasks with no level-3 category.
    /// </summary>
    public bool HasEmptyCategoricFilteringValue { get; set; }

    /// <summary>
    /// True when every task of the category has been completed or skipped.
    /// </summary>
    public bool IsCompleted
    {
        get => _isCompleted;
        set
        {
            if (_isCompleted == value)
                return;
            _isCompleted = value;
            RaisePropertyChanged();
        }
    }

    protected override void RecalculateSearchableTokens(bool notifyChanged = true)
    {
        SetSearchableTokens(CategoryDisplayName.TokenizeStringToUpperCaseOrEmptyDefault().ToList(), new List<string>(), notifyChanged);
    }
}
