namespace Cenovka.ViewModels
{
    /// <summary>
    /// Dropdown entry for an area index; the shared Empty instance stands for "no area index
    /// chosen".
    /// </summary>
    public class AreaIndexViewModel : DropdownViewModelBase
    {
        /// <summary>
        /// If true, the area is not shown in Cenovka UI.
        /// </summary>
        public bool IsHidden { get; set; }

        public AreaIndexViewModel()
		{
		}

        private static readonly string AreaIndexId = System.Guid.Empty.ToString();
		/// <summary>
		/// Sentinel "no selection" entry whose ServerId is the all-zero GUID string, so it can be
		/// told apart from real server ids.
		/// </summary>
		public static AreaIndexViewModel Empty = new AreaIndexViewModel {
			EntryLabel = "#None#",
			ServerId = AreaIndexId,
            IsHidden = false
		};
    }
}
