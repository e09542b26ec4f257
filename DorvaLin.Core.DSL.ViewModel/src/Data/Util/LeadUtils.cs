using System;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity.Query;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class LeadUtils
    {
        public enum LeadStatusFlag
        {
            Collected,
            Qualified,
            Converted
        }

        /// <summary>
        /// Qualified may also update IsCollect; Collected and Converted set only their own field.
        /// The Status rewrite below runs for every flag, including values outside the enum.
        /// </summary>
        public static async Task SetStatusFlagAsync(ICoreDataObject coreDataObject, LeadStatusFlag statusFlag, bool value)
        {
            switch (statusFlag)
            {
                case LeadStatusFlag.Qualified:
                    // When clearing Qualified, IsCollect is kept set if the lead still has address
                    // info or either business card image.
                    if (await ShouldUpdateIsCollectAsync(coreDataObject, value))
                    {
                        coreDataObject[FieldNames.Lead.IsCollect].SetValue(value);
                    }

                    coreDataObject[FieldNames.Lead.IsQualify].SetValue(value);
                    break;
                
                case LeadStatusFlag.Collected:
                    coreDataObject[FieldNames.Lead.IsCollect].SetValue(value);
                    break;
                
                case LeadStatusFlag.Converted:
                    coreDataObject[FieldNames.Lead.IsConvert].SetValue(value);
                    break;
            }

            // Status field will be updated if we set other flags. But, we need to force update (even the
            // value not changes). This is trigger a server-side calculation. This is used after user
            // changing account, because account status will be impacted.
            coreDataObject[FieldNames.Lead.Status].SetValue(coreDataObject[FieldNames.Lead.Status].GetValue<string>());
        }

        /// <summary>
        /// Returns true when setting, or when nothing else still marks the lead as collected.
        /// </summary>
        private static async Task<bool> ShouldUpdateIsCollectAsync(ICoreDataObject coreDataObject, bool statusValue)
        {
            // If user manually change is_qualified, the status change due to is_collect change should not happen.
            // Otherwise, user may confuse on why status is changed to collected.
            if (statusValue)
            {
                return true;
            }
            
            // Each check ends with false, keeping IsCollect. The null-conditional also covers a
            // field the lead does not expose.
            if (!string.IsNullOrEmpty(coreDataObject[FieldNames.Lead.AddressInfo]?.GetValue<string>()))
            {
                return false;
            }

            if (await LinkValueHasLinkAsync(coreDataObject[FieldNames.Lead.BusinessCardFrontLink]?.GetValue<ILinkValue>()))
            {
                return false;
            }

            if (await LinkValueHasLinkAsync(coreDataObject[FieldNames.Lead.BusinessCardBackLink]?.GetValue<ILinkValue>()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null link value counts as no link, so a missing business card field never blocks the
        /// update.
        /// </summary>
        private static async Task<bool> LinkValueHasLinkAsync(ILinkValue linkValue)
        {
            return linkValue != null && await linkValue.GetLinkAsync() != null;
        }
    }
}
