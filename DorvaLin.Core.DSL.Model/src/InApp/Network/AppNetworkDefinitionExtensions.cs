using System;
using System.Linq;

namespace DorvaLin.Core.DSL.Model.InApp.Network
{
    /// <summary>
    /// Finds a group of the app network tree by its id (used by 017's older AppViewModelRepository).
    /// A null or empty id is the root group, as in 017's AppNetworkItemRepository.TryGetGroup;
    /// an unknown id gives null.
    /// </summary>
    public static class AppNetworkDefinitionExtensions
    {
        public static AppNetworkGroupItemDefinition GetGroupDefinition(this AppNetworkDefinition appNetworkDefinition, string groupId)
        {
            if (string.IsNullOrEmpty(groupId))
            {
                return appNetworkDefinition.Root;
            }

            return FindGroup(appNetworkDefinition.Root, groupId);
        }

        private static AppNetworkGroupItemDefinition FindGroup(AppNetworkGroupItemDefinition group, string groupId)
        {
            if (string.Equals(group.Id, groupId, StringComparison.Ordinal))
            {
                return group;
            }

            return group.Children.OfType<AppNetworkGroupItemDefinition>()
                .Select(child => FindGroup(child, groupId))
                .FirstOrDefault(found => found != null);
        }
    }
}
