/*
 * Asks the backend to calculate ticket hotline times for a start date, a priority and an optional
 * service agreement. The request body is the fields part of a Task DataObject. The reply is a bare
 * fields object, which DeserializeResponse wraps back into a Task DataObject.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/task/ticket/hotlinetimes")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    public class TicketHotlineTimesCalculationRestCall : XrmRestCall<DataObject>
    {
        private readonly DateTime _startDate;

        private readonly string _priority;

        private readonly GUID _serviceAgreementGuid;

        public JToken PostBody => this.GeneratePostBody();

        public TicketHotlineTimesCalculationRestCall(DateTime startDate, string priority, GUID serviceAgreementGuid)
        {
            _startDate = startDate;
            _priority = priority;
            _serviceAgreementGuid = serviceAgreementGuid;
        }

        protected override DataObject DeserializeResponse(JsonReader jsonReader)
        {
            // The response holds only the field values, so they are put under "fields" with
            // objectType Task to match the shape that DataObject deserializes from.
            var fields = JsonSerializer.Deserialize<JObject>(jsonReader);
            var jObject = new JObject
            {
                ["objectType"] = ObjectTypeNames.Task.ToString(),
                ["fields"] = fields
            };
            return jObject.ToObject<DataObject>();
        }

        private JToken GeneratePostBody()
        {
            // Uses a Task DataObject so the fields are serialized the same way as for any stored
            // task.
            var task = new DataObject(ObjectTypeNames.Task);
            task.SetField(FieldNames.StartDt, _startDate);
            task.SetField(FieldNames.Task.Priority, _priority);

            // The service agreement field is set only when a GUID is given; with a null GUID the
            // body carries only start date and priority.
            if (_serviceAgreementGuid != null)
            {
                task.SetField(FieldNames.Task.ServiceAgreementGuid, _serviceAgreementGuid.ToString());
            }

            // Only the "fields" token of the serialized task is sent, not its object type wrapper.
            return JObject.FromObject(task)["fields"];
        }
    }
}
