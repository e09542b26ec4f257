using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.Backend.Services.Dates;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database.Serialization
{
    public sealed class OfflineDataObjectUtil
    {
        private readonly IBackendDateTimeHandler _backendDateTimeHandler;

        public readonly DataObjectContentContractResolver DataObjectContentContractResolver;

        /// <summary>
        /// Only these object types get a parent reference; for all others ParentGuid keeps whatever
        /// value it already had.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, FieldName> _parentGuidMapping = new Dictionary<ObjectTypeName, FieldName>
        {
            {ObjectTypeNames.OpportunityPosition, "OPPORTUNITYGUID"},
            {"BSVOUCHERPOS", "VOUCHERGUID"}
        };

        public OfflineDataObjectUtil(IBackendDateTimeHandler backendDateTimeHandler)
        {
            _backendDateTimeHandler = backendDateTimeHandler;
            DataObjectContentContractResolver = new DataObjectContentContractResolver();
        }

        public DataObjectList CreateDataObjectList(IEnumerable<OpenSyncDataObject> openSyncDataObjects)
        {
            // Rows marked DELETE are left out, so the list holds only records that still exist
            // locally.
            var dataObjects =
                openSyncDataObjects
                    .Where(dataObject => dataObject.ChangeType != SyncOperationType.DELETE)
                    .Select(CreateDataObject).ToList();
            return new DataObjectList(dataObjects);
        }

        public DataObject CreateDataObject(OpenSyncDataObject openSyncDataObject)
        {
            return EntityJsonConverter.Deserialize<DataObject>(openSyncDataObject.Content);
        }

        public OpenSyncDataObject CreateOpenSyncDataObject(IDataObject dataObject)
        {
            var openSyncDataObject = new OpenSyncDataObject();
            InitializeOpenSyncDataObject(dataObject, openSyncDataObject);
            return openSyncDataObject;
        }

        /// <summary>
        /// Copies key, type, serialized content, favorite state, interval dates and parent
        /// reference onto an existing row, so an update keeps the other columns such as ChangeType
        /// and OriginalContent.
        /// </summary>
        public void InitializeOpenSyncDataObject(IDataObject dataObject, OpenSyncDataObject openSyncDataObject)
        {
            ObjectTypeName objectTypeName = dataObject.ObjectTypeName;
            openSyncDataObject.Gguid = dataObject.GGUID;
            openSyncDataObject.ObjectTypeName = objectTypeName.ToString();
            openSyncDataObject.Content = EntityJsonConverter.Serialize(dataObject, DataObjectContentContractResolver);
            openSyncDataObject.FavorizationState = FavorizationStateUtils.ToFavorizationState(dataObject.IsFavorite);

            IntervalFields intervalFields = _backendDateTimeHandler.GetIntervalFields(objectTypeName);
            // Types without interval fields keep their current StartDate and EndDate.
            if (intervalFields != null)
            {
                openSyncDataObject.StartDate = CalculateIntervalValue(dataObject, intervalFields.StartFieldName, false);
                openSyncDataObject.EndDate = CalculateIntervalValue(dataObject, intervalFields.EndFieldName, true);
            }

            if (_parentGuidMapping.ContainsKey(objectTypeName))
                openSyncDataObject.ParentGuid = dataObject.GetField<string>(_parentGuidMapping[objectTypeName]);
        }

        /// <summary>
        /// Returns the field unchanged except for whole-day appointments whose value is not at
        /// midnight.
        /// </summary>
        private DateTime? CalculateIntervalValue(IDataObject dataObject, FieldName fieldName, bool isEndField)
        {
            var dateTimeValue = dataObject.GetField<DateTime?>(fieldName);
            if (!dateTimeValue.HasValue || (dataObject.ObjectTypeName != ObjectTypeNames.Appointment))
                return dateTimeValue;

            if (dataObject.GetField<bool?>(FieldNames.Appointment.WholeDay) == true && !DateTimeUtils.IsAtMidnight(dateTimeValue.Value))
            {
                // The UTC clock time is relabeled as Local without any shift. For example, 22:00
                // local at UTC+2 becomes 00:00, the midnight a whole-day appointment should have.
                var dateTime = DateTime.SpecifyKind(dateTimeValue.Value.ToUniversalTime(), DateTimeKind.Local);

                if (DateTimeUtils.IsAtMidnight(dateTime))
                    return dateTime;

                // An end stored as 23:59 is moved forward to midnight of the next day, so the
                // range is exclusive. For example, 23:59 becomes 00:00 of the following day.
                if (isEndField && dateTime.TimeOfDay == (TimeSpan.FromDays(1) - TimeSpan.FromMinutes(1)))
                    return dateTime.AddMinutes(1);
            }
            return dateTimeValue;
        }
    }
}
