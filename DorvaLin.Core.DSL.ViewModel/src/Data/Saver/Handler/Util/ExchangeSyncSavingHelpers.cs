/*
 * Helpers shared by the Exchange create and update handlers: one checks whether an object's type
 * has Exchange active, the other marks past entries so their save skips notification.
 */
using System;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Util
{
    public static class ExchangeSyncSavingHelpers
    {
        public static bool IsExchangeObject([NotNull] ICoreDataObject coreDataObject)
        {
            // A missing type definition counts as not Exchange.
            return coreDataObject.ObjectTypeDefinition?.ExchangeIsActive ?? false;
        }

        public static void DisableNotificationsIfDataObjectIsInThePast([NotNull] ICoreDataObject coreDataObject)
        {
            var startDate = coreDataObject["START_DT"].GetValue<DateTime?>();
            var endDate = coreDataObject["END_DT"].GetValue<DateTime?>();
            // Without both dates nothing is changed.
            if (!startDate.HasValue || !endDate.HasValue)
                return;

            // Both ends must lie before the current local time; an entry that started yesterday
            // and ends tomorrow keeps its notification.
            var isInPast = startDate < DateTime.Now && endDate < DateTime.Now;
            if (isInPast)
                coreDataObject["SKIP_NOTIFICATION"].SetValue(1);
        }
    }
}
