using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.InApp.Network
{
    /// <summary>
    /// The tree of apps, groups, views and records the app selector shows, with the app selected
    /// at start and the one shown when nothing is selected.
    /// </summary>
    public class AppNetworkDefinition
    {
        public AppNetworkGroupItemDefinition Root { get; } = new AppNetworkGroupItemDefinition();

        public string InitialSelectionApp { get; set; }

        public string NoSelectionApp { get; set; }
    }

    public abstract class AppNetworkItemDefinition
    {
        public abstract AppNetworkItemType Type { get; }

        public string Id { get; set; }

        public string DisplayName { get; set; }

        public bool InitialSelection { get; set; }

        /// <summary>
        /// The group holding this item; null for the root.
        /// </summary>
        public AppNetworkGroupItemDefinition ParentGroup { get; set; }
    }

    public class AppNetworkAppItemDefinition : AppNetworkItemDefinition
    {
        public override AppNetworkItemType Type => AppNetworkItemType.App;
    }

    public class AppNetworkGroupItemDefinition : AppNetworkItemDefinition
    {
        public override AppNetworkItemType Type => AppNetworkItemType.Group;

        public List<AppNetworkItemDefinition> Children { get; } = new List<AppNetworkItemDefinition>();

        public Color? Color { get; set; }
    }

    public class AppNetworkViewItemDefinition : AppNetworkItemDefinition
    {
        public override AppNetworkItemType Type => AppNetworkItemType.View;

        public string RelatedAppId { get; set; }

        public ObjectTypeName ViewType { get; set; }

        public string ViewScope { get; set; }

        public GUID ViewGuid { get; set; }
    }

    public class AppNetworkRecordItemDefinition : AppNetworkItemDefinition
    {
        public override AppNetworkItemType Type => AppNetworkItemType.Record;

        public string RelatedAppId { get; set; }

        public ObjectTypeName ObjectTypeName { get; set; }

        public GUID Guid { get; set; }
    }

    /// <summary>
    /// Orders the apps added when no app network is defined: by display name, ignoring case, then
    /// by id.
    /// </summary>
    public class AppNetworkFallbackSorter : IComparer<AppNetworkAppItemDefinition>
    {
        public int Compare(AppNetworkAppItemDefinition x, AppNetworkAppItemDefinition y)
        {
            var result = string.Compare(x?.DisplayName, y?.DisplayName, System.StringComparison.OrdinalIgnoreCase);
            return result != 0 ? result : string.CompareOrdinal(x?.Id, y?.Id);
        }
    }
}
