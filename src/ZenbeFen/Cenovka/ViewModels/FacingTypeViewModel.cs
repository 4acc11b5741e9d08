/*
 * Defines a dropdown entry for a facing type, with flags for hiding it, for which inputs are shown
 * and for which values are collected. A small class beside it holds a location image string. The
 * nullable flags allow a third, unset state besides true and false.
 */
using dalvetec.shared.xapps;

namespace Cenovka.ViewModels
{
    public class FacingTypeFacingLocationInformation
    {
        public string LocationImage { get; set; }
    }

    public class FacingTypeViewModel : DropdownViewModelBase
    {
        public bool IsHidden { get; set; }
        public bool? AreXYZDimensionsVisible { get; set; }
        public bool? IsLocationDropdownVisible { get; set; }

        public bool? CollectFacingShare { get; set;}
        public bool? CollectFacingTopShare { get; set; }
        public bool? CollectCountOfFacings { get; set; }
        public bool? CollectTotalStock { get; set; }
    }
}
