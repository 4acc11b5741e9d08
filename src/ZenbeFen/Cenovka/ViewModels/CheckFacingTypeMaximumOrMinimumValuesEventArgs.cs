/*
 * Plain data carrier, not derived from EventArgs, for checking facing values: optional maximum
 * limits for width, height, depth, facing count and total stock, a string naming the kind of
 * check, one string per invalid field, and the facing being checked, which starts as a new
 * instance.
 */
namespace Cenovka.ViewModels
{
    public class CheckFacingTypeMaximumOrMinimumValuesEventArgs
    {
        public int? MaxWidth { get; set; }
        public int? MaxHeight { get; set; }
        public int? MaxDepth { get; set; }
        public int? MaxCountOfFacings { get; set; }
        public int? MaxTotalStock { get; set; }
        public string CheckMinimumOrMaximum { get; set; }
        public string InvalidWidth { get; set; }
        public string InvalidHeight { get; set; }
        public string InvalidDepth { get; set; }
        public string InvalidCountOfFacings { get; set; }
        public string InvalidTotalStock { get; set; }
        public CollectableFacingViewModel CollectableFacingViewModel { get; set; } = new CollectableFacingViewModel();
    }
}
