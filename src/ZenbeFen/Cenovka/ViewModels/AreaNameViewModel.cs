namespace Cenovka.ViewModels
{
    /// <summary>
    /// Dropdown entry for an area name; the shared Empty instance stands for "no area name chosen".
    /// </summary>
    public class AreaNameViewModel : DropdownViewModelBase
    {
        /// <summary>
        /// If true, the area is not shown in Cenovka UI.
        /// </summary>
        public bool IsHidden { get; set; }

        public AreaNameViewModel()
		{
		}

        private static readonly string AreaNameId = System.Guid.Empty.ToString();
		/// <summary>
		/// Sentinel "no selection" entry whose ServerId is the all-zero GUID string, so it can be
		/// told apart from real server ids.
		/// </summary>
		public static AreaNameViewModel Empty = new AreaNameViewModel {
			EntryLabel = "#None#",
			ServerId = AreaNameId,
            IsHidden = false
		};
    }
}
