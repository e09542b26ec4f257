/*
 * Checks a time record's start and end before it is saved. OnBeforeSave passes both values, which
 * may be null, to TimeRecordUtilGw.CalculateValidity. The call also gets the session, the
 * date-time info provider and whether the record is new.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Saver;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListenerAttribute("ITDTIME",
        EditingOnly = true)]
    public class TimeRecordValidationListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public TimeRecordValidationListener(ISession session,
            IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _session = session;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        public override Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            var startTime = coreDataObject[FieldNames.TimeRecord.Start].GetValue<DateTime?>();
            var endTime = coreDataObject[FieldNames.TimeRecord.End].GetValue<DateTime?>();
            var (isValid, errorMessage) = TimeRecordUtilGw.CalculateValidity(_dateTimeInfoProvider, _session,
                startTime, endTime, coreDataObject.IsNew);

            // An invalid result is raised as a SaveValidationException carrying the returned
            // message; otherwise a completed task is returned.
            if (!isValid)
            {
                throw new SaveValidationException(errorMessage);
            }

            return Task.FromResult(true);
        }
    }
}
