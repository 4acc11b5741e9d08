/*
 * AutoMapper resolver that turns a task entity's string Id into a Guid for the DTO; an Id that
 * does not parse, such as a null Id or one from a task added locally, maps to Guid.Empty.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared.DTO;
using Cenovka.Model;

namespace Cenovka.Profiles
{
    public class GuidWithLocalValueResolver : IValueResolver<CollectableTaskEntity, CollectableTaskDataDto, Guid>
    {
        public Guid Resolve(CollectableTaskEntity source, CollectableTaskDataDto destination, Guid destMember, ResolutionContext context)
        {
            // tasks added in local app don't have server Id yet
            if (Guid.TryParse(source.Id, out var id))
            {
                return id;
            }

            return default;
        }
    }
}
