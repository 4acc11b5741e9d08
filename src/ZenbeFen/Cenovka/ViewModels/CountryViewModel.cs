namespace Cenovka.ViewModels
{
    /// <summary>
    /// A country of origin dropdown entry that carries a hidden flag.
    /// </summary>
    public class CountryViewModel : DropdownViewModelBase
    {
        public bool IsHidden { get; set; }
    }
}
