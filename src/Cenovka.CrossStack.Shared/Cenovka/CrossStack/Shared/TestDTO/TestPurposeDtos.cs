/*
 * Shapes for test runs. They hold the batch and project ids of a test basket setup, a single
 * property's name and value as strings, and a batch to check with per-task property lists. Every
 * member is a plain auto-property with no default value.
 */
using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.TestDTO
{
    /// <summary>
    /// Any id that is never assigned stays Guid.Empty, since Guid is a value type.
    /// </summary>
    public class CreatedBatchesInfoForTestDto
    {
        public Guid AllFieldsCollectionBatchId { get; set; }
        public Guid ActualIfRegularIsMissingBatchId { get; set; }
        public Guid CollectPriceAndPromoPriceBatchId { get; set; }
        public Guid CollectVolumePriceAndPromoPriceBatchId { get; set; }
        public Guid CollectCategoryBatchId { get; set; }
        public Guid CollectCategoryL3HierarchyBatchId { get; set; }
        public Guid CollectCategoryAndCategoryL3HierarchyBatchId { get; set; }
        public Guid CollectCategoryL3HierarchyForAllTasksBatchId { get; set; }
        public Guid CollectFacingTypeBatchId { get; set; }
        public Guid CollectSearchableCatalogItemsBatchId { get; set; }
        public Guid CollectFacingTypeRequirePictureBatchId { get; set; }
        public Guid CollectFacingTypeFreeItemBatchId { get; set; }

        public Guid GeneralProjectId { get; set; }

        public Guid HorecaBasketTypeBatchId { get; set; }
        public Guid HorecaProjectId { get; set; }

        public Guid MidanoBasketTypeBatchId { get; set; }
        public Guid MidanoProjectId { get; set; }

        public Guid LanmerioBasketTypeBatchId { get; set; }
        public Guid LanmerioProjectId { get; set; }

        public Guid CollectPriceAndRegularPriceBatchId { get; set; }
    }

    /// <summary>
    /// Both the name and the value are strings, so a property of any type must be turned into text
    /// before it goes here.
    /// </summary>
    public class PropertyInfoDto
    {
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }

    public class BatchToCheck
    {
        public Guid ProjectId { get; set; }
        public Guid BatchId { get; set; }
        /// <summary>
        /// Null until assigned, because there is no initializer; each list element maps Guid keys
        /// to their own list of PropertyInfoDto pairs.
        /// </summary>
        public List<Dictionary<Guid, List<PropertyInfoDto>>> TaskDefinitionPropertyInfoDtos { get; set; }
    }
}
