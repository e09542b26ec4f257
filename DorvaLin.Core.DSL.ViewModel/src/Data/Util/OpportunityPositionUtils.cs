using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    /// <summary>
    /// Utility functions for Opportunity Position.
    /// Note that this function is intentionally kept to be simple so it might be more light but barely modified for the CPQ.
    /// </summary>
    public static class OpportunityPositionUtils
    {
        public static bool IsGroup(this IDependentCoreDataObject positionCoreDataObject)
        {
            // An unset flag is read as a plain position, not a group.
            return positionCoreDataObject[FieldNames.OpportunityPosition.IsGroup].GetValue<bool?>() ?? false;
        }

        /// <summary>
        /// No null default here, unlike IsGroup, so callers get whatever GetValue returns for an
        /// unset group.
        /// </summary>
        public static GUID GetGroupGuid(this IDependentCoreDataObject positionCoreDataObject)
        {
            return positionCoreDataObject[FieldNames.OpportunityPosition.GroupGuid].GetValue<GUID>();
        }

        /// <summary>
        /// Null when the position has no index within a group.
        /// </summary>
        public static int? GetPositionInGroup(this IDependentCoreDataObject positionCoreDataObject)
        {
            return positionCoreDataObject[FieldNames.OpportunityPosition.PositionInGroup].GetValue<int?>();
        }
    }
}
