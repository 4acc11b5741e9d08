/*
 * Static helpers that insert a facing location into nested dictionaries keyed by area name, then
 * area index, then facing type, creating each missing inner level on the way down. One helper
 * keeps a list of visited locations without duplicates. The other keeps one information record per
 * location and can later fill in an image that was blank. The caller owns and passes in both
 * dictionaries, and nothing is stored here.
 */
using Cenovka.ViewModels;

namespace Cenovka.Utilities
{
    public static class FacingEx
    {
        /// <summary>
        /// Key and item matching uses the view models' own Equals and GetHashCode, and a null key
        /// makes the Dictionary calls throw.
        /// </summary>
        public static void AddToVisitedLocationDictionary(Dictionary<AreaNameViewModel, Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>>> visitedFacingLocations,
            AreaNameViewModel areaName, AreaIndexViewModel areaIndex, FacingTypeViewModel facingType, FacingLocationViewModel facingLocation)
        {
            if (!visitedFacingLocations.ContainsKey(areaName))
            {
                visitedFacingLocations.Add(areaName, new Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>>());
            }

            if (!visitedFacingLocations[areaName].ContainsKey(areaIndex))
            {
                visitedFacingLocations[areaName].Add(areaIndex, new Dictionary<FacingTypeViewModel, List<FacingLocationViewModel>>());
            }

            if (!visitedFacingLocations[areaName][areaIndex].ContainsKey(facingType))
            {
                visitedFacingLocations[areaName][areaIndex].Add(facingType, new List<FacingLocationViewModel>());
            }

            // Contains keeps each location at most once per facing type, so adding the same
            // location twice leaves a list of one.
            if (!visitedFacingLocations[areaName][areaIndex][facingType].Contains(facingLocation))
            {
                visitedFacingLocations[areaName][areaIndex][facingType].Add(facingLocation);
            }
        }

        public static void AddToFacingLocationInformationDictionary(Dictionary<AreaNameViewModel, Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, Dictionary<FacingLocationViewModel, FacingTypeFacingLocationInformation>>>> facingLocationInformation,
           AreaNameViewModel areaName, AreaIndexViewModel areaIndex, FacingTypeViewModel facingType, FacingLocationViewModel facingLocation, string locationImage, bool addImage)
        {
            if (!facingLocationInformation.ContainsKey(areaName))
            {
                facingLocationInformation.Add(areaName, new Dictionary<AreaIndexViewModel, Dictionary<FacingTypeViewModel, Dictionary<FacingLocationViewModel, FacingTypeFacingLocationInformation>>>());
            }

            if (!facingLocationInformation[areaName].ContainsKey(areaIndex))
            {
                facingLocationInformation[areaName].Add(areaIndex, new Dictionary<FacingTypeViewModel, Dictionary<FacingLocationViewModel, FacingTypeFacingLocationInformation>>());
            }

            if (!facingLocationInformation[areaName][areaIndex].ContainsKey(facingType))
            {
                facingLocationInformation[areaName][areaIndex].Add(facingType, new Dictionary<FacingLocationViewModel, FacingTypeFacingLocationInformation>());
            }

            // The first call for a location creates its record with whatever image was given, even
            // a null or blank one.
            if (!facingLocationInformation[areaName][areaIndex][facingType].ContainsKey(facingLocation))
            {
                facingLocationInformation[areaName][areaIndex][facingType][facingLocation] = new FacingTypeFacingLocationInformation { LocationImage = locationImage };
            }
            else if (addImage && (facingLocationInformation[areaName][areaIndex][facingType].TryGetValue(facingLocation, out var info) && info != null && string.IsNullOrWhiteSpace(info.LocationImage)) && !string.IsNullOrWhiteSpace(locationImage))
            {
                // This runs only when addImage is true, the stored record is non-null with a blank
                // image, and the new image is non-blank, so a non-blank image is never replaced.
                info.LocationImage = locationImage;
            }
        }
    }
}
