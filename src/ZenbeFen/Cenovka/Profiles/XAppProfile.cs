/*
 * Declares, in its constructor, the AutoMapper maps the app uses: batch and task entities to their
 * view models and upload DTOs, facings to their view model, DTO and location tuple, and each
 * lookup entity to its view model. Two text-to-Guid converters let any of these maps fill a Guid
 * or Guid? member from an id stored as text. The task DTO maps send a local key beside the server
 * id, and the list-row to full-task map leaves the search tokens alone. Members not configured
 * here are matched by name, AutoMapper's default.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;
using Cenovka.ViewModels;

namespace Cenovka.Profiles
{
    /// <summary>
    /// The app's maps: stored entities to view models and to the DTOs sent to the server, and a
    /// task list row to the full task view model.
    /// </summary>
    public class XAppProfile : Profile
    {
        /// <summary>
        /// Only map declarations happen here; nothing is mapped until a mapper built from this
        /// profile is asked to map.
        /// </summary>
        public XAppProfile()
        {
            // Entities keep server ids as text; an unset id was stored as an empty string.
            CreateMap<string, Guid>().ConvertUsing(s => ToGuidOrDefault(s));
            // Unlike the Guid map above, an id that is missing or does not parse gives null here
            // rather than the Guid default, so a nullable destination can tell "no id" apart from
            // a real one.
            CreateMap<string, Guid?>().ConvertUsing(s => ToGuidOrNull(s));

            CreateMap<CollectableAuditorBatchEntity, ActiveBatchViewModel>();
            CreateMap<CollectableAuditorBatchEntity, CollectableAuditorBatchBasicInfoViewModel>();
            // The DTO names the auditor and the first download time differently from the entity,
            // so those two members are wired by hand; every other member must match by name.
            CreateMap<CollectableAuditorBatchEntity, CollectableAuditorBatchBasicInfoDto>()
                .ForMember(d => d.AssignedAuditorId, o => o.MapFrom(s => s.AuditorId))
                .ForMember(d => d.ServerFirstDownloadedByAuditorAt, o => o.MapFrom(s => s.ServerDownloadedAt));
            CreateMap<CollectableAuditorBatchEntity, CollectableAuditorBatchBasicInfoAndLocalDataDto>();
            CreateMap<CollectableAuditorBatchEntity, AuditorBatchBasicInfoAndLocalDataDto>();
            // Only the download time is renamed here; the assigned auditor is left to name
            // matching, unlike the basic info DTO above.
            CreateMap<CollectableAuditorBatchEntity, CollectableAuditorBatchWithTasksDto>()
                .ForMember(d => d.ServerFirstDownloadedByAuditorAt, o => o.MapFrom(s => s.ServerDownloadedAt));

            // Tasks created on the device have no server id yet; LocalDbId keeps the local key so
            // the server's answer can be matched to the row.
            CreateMap<CollectableTaskEntity, CollectableTaskDataDto>()
                .ForMember(d => d.Id, o => o.MapFrom<GuidWithLocalValueResolver>())
                .ForMember(d => d.LocalDbId, o => o.MapFrom(s => s.Id));
            // IncludeBase carries the base map's Id resolver and LocalDbId mapping over, so the
            // full task DTO keys its rows the same way as the data DTO.
            CreateMap<CollectableTaskEntity, CollectableTaskDto>()
                .IncludeBase<CollectableTaskEntity, CollectableTaskDataDto>();
            CreateMap<CollectableTaskEntity, TaskViewModel>();
            CreateMap<CollectableTaskEntity, TaskBasicInfoViewModel>();
            // The tokens are rebuilt by the task view model after loading.
            CreateMap<TaskBasicInfoViewModel, TaskViewModel>()
                .ForMember(d => d.SearchableTextTokens, o => o.Ignore())
                .ForMember(d => d.SearchableEanTokens, o => o.Ignore());

            CreateMap<CollectableTaskFacingEntity, CollectableFacingViewModel>();
            CreateMap<CollectableTaskFacingEntity, CollectableTaskFacingDataDto>();
            // This tuple is what ActiveBatchViewModel reads, through its ids, to rebuild the
            // batch's visited facing locations.
            CreateMap<CollectableTaskFacingEntity, FacingTypeLocationAndImageTuple>();

            // Each lookup entity maps one to one onto its view model by member name; a member
            // renamed on one side simply receives no value.
            CreateMap<PromoTypeEntity, PromoTypeViewModel>();
            CreateMap<FacingTypeEntity, FacingTypeViewModel>();
            CreateMap<FacingLocationEntity, FacingLocationViewModel>();
            CreateMap<AreaNameEntity, AreaNameViewModel>();
            CreateMap<AreaIndexEntity, AreaIndexViewModel>();
            CreateMap<CountryEntity, CountryViewModel>();
            CreateMap<CategoryL1Entity, CategoryL1ViewModel>();
            CreateMap<CategoryL2Entity, CategoryL2ViewModel>();
            CreateMap<CategoryL3Entity, CategoryL3ViewModel>();
            CreateMap<QualityCodeEntity, QualityCodeViewModel>();
            CreateMap<PackageTypeEntity, PackageTypeViewModel>();
            CreateMap<ProjectUnitEntity, ProjectUnitViewModel>();
            CreateMap<ModuleEntity, ModuleViewModel>();
            CreateMap<ProductGroupEntity, ProductGroupViewModel>();
            CreateMap<Characteristic1Entity, Characteristic1ViewModel>();
            CreateMap<Characteristic2Entity, Characteristic2ViewModel>();
            CreateMap<Characteristic3Entity, Characteristic3ViewModel>();
            CreateMap<Characteristic4Entity, Characteristic4ViewModel>();
            CreateMap<Characteristic5Entity, Characteristic5ViewModel>();
            CreateMap<Characteristic6Entity, Characteristic6ViewModel>();
            CreateMap<Characteristic7Entity, Characteristic7ViewModel>();
            CreateMap<Characteristic8Entity, Characteristic8ViewModel>();
            CreateMap<Characteristic9Entity, Characteristic9ViewModel>();
            CreateMap<Characteristic10Entity, Characteristic10ViewModel>();
            CreateMap<SearchableCatalogItemEntity, SearchableCatalogItemViewModel>();
            CreateMap<CustomCollectableDropdownOptionEntity, CustomCollectableDropdownOptionViewModel>();
        }

        /// <summary>
        /// Guid.TryParse fails on null, empty and malformed text alike, so all three end up as the
        /// Guid default.
        /// </summary>
        private static Guid ToGuidOrDefault(string value)
            => Guid.TryParse(value, out var id) ? id : default;

        private static Guid? ToGuidOrNull(string value)
            => Guid.TryParse(value, out var id) ? id : null;
    }
}
