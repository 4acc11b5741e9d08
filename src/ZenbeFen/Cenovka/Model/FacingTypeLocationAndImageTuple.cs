/*
 * A plain holder that groups a facing's type, location, area name and area index ids with its
 * mandatory image file name, all as strings.
 */
namespace Cenovka.Model
{
    public class FacingTypeLocationAndImageTuple
    {
        public string? ProjectFacingTypeId { get; set; }
        
        public string? ProjectFacingLocationId { get; set; }
        
        public string? ProjectAreaNameId { get; set; }

        public string? ProjectAreaIndexId { get; set; }

        public string? CF_LocationMandatoryImageFileName { get; set; }
    }
}
