/*
 * Property contract for facing data on a task: width, height and depth, facing shares, count of
 * facings, total stock and a location image file name.
 */
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared
{
    public interface ITaskFacingData
    {
        int? FacingWidth { get; set; }
        int? FacingHeight { get; set; }
        int? FacingDepth { get; set; }

        double? CF_FacingShare { get; set; }
        double? CF_FacingTopShare { get; set; }

        int? CF_CountOfFacings { get; set; }
        int? CF_TotalStock { get; set; }

        /// <summary>
        /// StringLength(100) limits the file name to 100 characters under DataAnnotations
        /// validation.
        /// </summary>
        [StringLength(100)]
        string CF_LocationMandatoryImageFileName { get; set; }
    }
}
