/*
 * Public link definition contract: display name, whether several targets are allowed, and flags
 * about field dependencies, one of them for a target reference.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Linking
{
    public interface ICoreLinkDefinition
    {
        string DisplayName { get; }

        bool MultipleTargetsAllowed { get; }

        bool HasFieldDependencies { get; }
        bool HasTargetReferenceAsFieldDependency { get; }
    }
}
