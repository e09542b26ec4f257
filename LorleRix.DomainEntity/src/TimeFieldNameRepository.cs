/*
 * Maps object type names to the field names that hold their start and end dates. Two schemes
 * occur: most types use START_DT and END_DT, while ITDTASK and PROJECT use STARTDATE and ENDDATE.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity
{
    public class TimeFieldNameRepository : ITimeFieldNameRepository
    {
        /// <summary>
        /// Keys must stay in step with _endDateFieldNames; a type listed in only one table would
        /// resolve a start field but not an end field.
        /// </summary>
        private readonly Dictionary<ObjectTypeName, FieldName> _startDateFieldNames = new Dictionary<ObjectTypeName, FieldName>
        {
            { (ObjectTypeName)"APPOINTMENT", (FieldName)"START_DT" },
            { (ObjectTypeName)"HOLIDAY", (FieldName)"START_DT"  },
            { (ObjectTypeName)"GWPHONECALL", (FieldName)"START_DT"  },
            { (ObjectTypeName)"GWOPPORTUNITY", (FieldName)"START_DT"  },
            { (ObjectTypeName)"ITDTASK", (FieldName)"STARTDATE" },
            { (ObjectTypeName)"PROJECT", (FieldName)"STARTDATE" },
            { (ObjectTypeName)"TASK", (FieldName)"START_DT" },
            { (ObjectTypeName)"TODO", (FieldName)"START_DT" }
        };

        private readonly Dictionary<ObjectTypeName, FieldName> _endDateFieldNames = new Dictionary<ObjectTypeName, FieldName>
        {
            { (ObjectTypeName)"APPOINTMENT", (FieldName)"END_DT" },
            { (ObjectTypeName)"HOLIDAY", (FieldName)"END_DT"  },
            { (ObjectTypeName)"GWPHONECALL", (FieldName)"END_DT"  },
            { (ObjectTypeName)"GWOPPORTUNITY", (FieldName)"END_DT"  },
            { (ObjectTypeName)"ITDTASK", (FieldName)"ENDDATE" },
            { (ObjectTypeName)"PROJECT", (FieldName)"ENDDATE" },
            { (ObjectTypeName)"TASK", (FieldName)"END_DT" },
            { (ObjectTypeName)"TODO", (FieldName)"END_DT" }
        };

        public FieldName StartDateFieldName(ObjectTypeName objectTypeName)
        {
            _startDateFieldNames.TryGetValue(objectTypeName, out var fieldName);
            return fieldName;
        }

        public FieldName EndDateFieldName(ObjectTypeName objectTypeName)
        {
            // Same lookup against the end table, e.g. PROJECT gives ENDDATE.
            _endDateFieldNames.TryGetValue(objectTypeName, out var fieldName);
            return fieldName;
        }
    }
}
