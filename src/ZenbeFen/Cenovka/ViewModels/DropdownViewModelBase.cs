/*
 * Base for dropdown entries, pairing a server identifier with a display label; both default to
 * null.
 */
using dalvetec.shared.xapps;

namespace Cenovka.ViewModels
{
    public class DropdownViewModelBase : ViewModelBase
    {
        public string ServerId { get; set; } = null;
        public string EntryLabel { get; set; } = null;
    }
}
