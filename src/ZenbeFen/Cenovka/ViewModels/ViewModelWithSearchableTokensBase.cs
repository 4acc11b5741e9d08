using System.Collections.Generic;
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels;

/// <summary>
/// Base for view models that are found by search and keep separate text and EAN token lists.
/// </summary>
public abstract class ViewModelWithSearchableTokensBase : ViewModelBase
{
    #region Derived class items

    private List<string> _searchableTextTokens;

    private List<string> _searchableEanTokens;

    #endregion

    #region Search functionality - derived class must call this befitting the properties RecalculateSearchableTokens

    /// <summary>
    /// Tokens for searching - regular text tokens - exposed for unit tests
    /// </summary>
    public List<string> SearchableTextTokens
    {
        // Lazily creates an empty list so callers never get null, even before any tokens are set.
        get => _searchableTextTokens ?? (_searchableTextTokens = new List<string>());
        private set
        {
            // Reference comparison only, so setting the same list instance raises no change event
            // even if its contents changed.
            if (_searchableTextTokens == value) return;

            _searchableTextTokens = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Tokens for searching - EAN tokens - exposed for unit tests
    /// </summary>
    public List<string> SearchableEanTokens
    {
        get => _searchableEanTokens ?? (_searchableEanTokens = new List<string>());
        private set
        {
            if (_searchableEanTokens == value) return;

            _searchableEanTokens = value;
            this.RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Passing false lets bulk updates fill tokens without raising PropertyChanged for each item.
    /// </summary>
    protected abstract void RecalculateSearchableTokens(bool notifyChanged = true);

    /// <summary>
    /// Helper method for the derived VM class - all code should be the same, so this is added here for simplicity.
    /// </summary>
    /// <param name="textTokens"></param>
    /// <param name="eanTokens"></param>
    protected void SetSearchableTokens(List<string> textTokens, List<string> eanTokens, bool notifyChanged = true, bool? matchOnlyExactEAN = true)
    {
        // Zeros in EAN barcodes are in fact my 'invisible' postfix for testdata, so they are important.
        // But in all other cases, I don't want them so I know when this implementation changes;
        // And it's also easier to support with database-side database indices.
        if (matchOnlyExactEAN != true)
        {
            // The list passed in is changed in place, so the caller's list also loses its leading
            // zeros. Example: "0012345" becomes "12345", and "000" becomes an empty string.
            for (var i = 0; i < eanTokens.Count; i++)
            {
                eanTokens[i] = eanTokens[i]?.TrimStart('0');
            }
        }

        // Going through the property setters raises PropertyChanged; assigning the fields directly
        // stays silent.
        if (notifyChanged)
        {
            SearchableTextTokens = textTokens;
            SearchableEanTokens = eanTokens;
        }
        else
        {
            _searchableTextTokens = textTokens;
            _searchableEanTokens = eanTokens;
        }
    }

    #endregion
}
