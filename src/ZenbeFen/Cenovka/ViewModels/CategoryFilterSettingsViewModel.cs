/*
 * Keeps a searchable, name-sorted list of level-3 task categories for the active batch and pushes
 * the chosen category back to that batch as its constraining category. Categories come from the
 * batch on every read of AllCategories. The constructor builds the initial filtered list and
 * computes each category's completion flag, and every SearchTerm change rebuilds the filtered
 * list.
 */
using System.Collections.ObjectModel;
using Cenovka.Utilities;
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels
{
    public class CategoryFilterSettingsViewModel : ViewModelBase
    {

        private readonly ActiveBatchViewModel _activeBatchViewModel;
        private string _searchTerm;
        private TaskCategoryViewModel _filteringCategory;
        private ObservableCollection<TaskCategoryViewModel> _filteredCategories = new ObservableCollection<TaskCategoryViewModel>();

        /// <summary>
        /// Leaves the batch null, so AllCategories is empty, FilteredCategories stays the empty
        /// starting collection and no recalculation runs.
        /// </summary>
        internal CategoryFilterSettingsViewModel() 
        {
        }

        public CategoryFilterSettingsViewModel(ActiveBatchViewModel activeBatchViewModel) 
        {
            _activeBatchViewModel = activeBatchViewModel;
            RecalculateSearchResults();
            RecalculateCategoriesCompletionStatus();
        }

        /// <summary>
        /// First marks every category completed, then groups the batch tasks by SkuCategoryL3,
        /// dropping blank keys, and matches each group to a category by display name. A matched
        /// category stays completed only if every task in its group has CF_CompletedAt. For
        /// example, a group with two tasks, one of them lacking CF_CompletedAt, sets that category
        /// to false. Categories with no tasks keep true.
        /// </summary>
        private void RecalculateCategoriesCompletionStatus() 
        {
            if (_activeBatchViewModel == null)
                return;

            foreach (var ctg in this.AllCategories)
                ctg.IsCompleted = true;

            var categoryGroups = _activeBatchViewModel.AllTasks
                                    .GroupBy(a => a.SkuCategoryL3)
                                    .Where(a => !String.IsNullOrWhiteSpace(a.Key))
                                    .ToDictionary(
                                            a => a.Key ?? "#NULL#",
                                            a => a.ToList()
                                        );

            foreach(var taskCategoryGroup in categoryGroups) 
            {
                var taskCategory = this.AllCategories.FirstOrDefault(a => a.CategoryDisplayName == taskCategoryGroup.Key);
                if (taskCategory != null) 
                    taskCategory.IsCompleted = taskCategoryGroup.Value.All(a => a.CF_CompletedAt.HasValue);
            }
        }

        #region Bindable Properties

        public string SearchTerm
        {
            get
            {
                return _searchTerm;
            }
            set
            {
                if (_searchTerm == value)
                    return;
                _searchTerm = value;
                RaisePropertyChanged(nameof(SearchTerm));
                // The filtered list is rebuilt after the change notification for the term itself.
                RecalculateSearchResults();
            }
        }

        /// <summary>
        /// With at least one search token and at least one category, a category is kept when any
        /// search token is a substring of any of its SearchableTextTokens; for example, token "MIL"
        /// matches a category token "MILK". Otherwise every category is shown. Both branches sort
        /// by CategoryDisplayName.
        /// </summary>
        private void RecalculateSearchResults() 
        {
            var searchTerms = _searchTerm?.TokenizeStringToUpperCaseOrEmptyDefault();
            if (searchTerms?.Length > 0 && this.AllCategories?.Count > 0)
            {
                FilteredCategories = new ObservableCollection<TaskCategoryViewModel>(
                    this.AllCategories
                        .Where(a => searchTerms.Any(searchTerm => a.SearchableTextTokens?.Any(stoken => stoken.Contains(searchTerm)) == true))
                        .OrderBy(a => a.CategoryDisplayName)
                    );
            }
            else
            {
                FilteredCategories = this.AllCategories != null ? new ObservableCollection<TaskCategoryViewModel>(this.AllCategories.OrderBy(a => a.CategoryDisplayName)) : new ObservableCollection<TaskCategoryViewModel>();
            }
        }
        /// <summary>
        /// Never returns null: without a batch or its category list, a new empty list is returned
        /// on each read.
        /// </summary>
        public List<TaskCategoryViewModel> AllCategories => _activeBatchViewModel?.FilteringCategoriesL3 ?? new List<TaskCategoryViewModel>();

        public ObservableCollection<TaskCategoryViewModel> FilteredCategories
        {
            get
            {
                return _filteredCategories;
            }
            set
            {
                if (_filteredCategories == value)
                    return;
                _filteredCategories = value;
                RaisePropertyChanged(nameof(FilteredCategories));
            }
        }

        public TaskCategoryViewModel FilteringCategory
        {
            get
            {
                return _filteringCategory;
            }
            set
            {
                if (_filteringCategory == value)
                    return;
                _filteringCategory = value;
                // The batch is updated before PropertyChanged is raised for this property.
                if (_activeBatchViewModel != null)
                {
                    _activeBatchViewModel.ConstrainingCategory = FilteringCategory;
                }
                RaisePropertyChanged(nameof(FilteringCategory));
            }
        }
		#endregion Bindable Properties
	}
}
