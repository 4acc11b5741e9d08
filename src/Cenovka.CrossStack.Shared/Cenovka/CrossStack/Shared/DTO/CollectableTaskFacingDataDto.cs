/*
 * Holds one facing record of a collectable task: its facing type, optional location, area name and
 * area index links, optional X/Y/Z sizes, the CF_ measured values (shares, count of facings, total
 * stock, an image file name) and creation and update stamps. Every field except Id and
 * ProjectFacingTypeId is nullable, so a value that was not collected stays apart from zero.
 */
namespace Cenovka.CrossStack.Shared.DTO;

public class CollectableTaskFacingDataDto : ITaskFacingDataDto
{
    public System.Guid Id { get; set; }
    public System.Guid ProjectFacingTypeId { get; set; }
    public System.Guid? ProjectFacingLocationId { get; set; }
    public System.Guid? ProjectAreaNameId { get; set; }
    public System.Guid? ProjectAreaIndexId { get; set; }
    public int? FacingWidth { get; set; }
    public int? FacingHeight { get; set; }
    public int? FacingDepth { get; set; }
    public double? CF_FacingShare { get; set; }
    public double? CF_FacingTopShare { get; set; }
    public int? CF_CountOfFacings { get; set; }
    public int? CF_TotalStock { get; set; }
    /// <summary>
    /// The image file name is limited to 100 characters; the creator and updater names below are
    /// limited to 50.
    /// </summary>
    [System.ComponentModel.DataAnnotations.StringLength(100)]
    public string? CF_LocationMandatoryImageFileName { get; set; }
    public System.DateTimeOffset? CF_LastUpdatedAt { get; set; }
    public System.DateTimeOffset? CF_CreatedAt { get; set; }
    [System.ComponentModel.DataAnnotations.MaxLength(50)]
    public string? CF_CreatedBy { get; set; }
    [System.ComponentModel.DataAnnotations.MaxLength(50)]
    public string? CF_LastUpdatedBy { get; set; }
}
