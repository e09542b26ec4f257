/*
 * Describes navigation to an intent by id, with optional overrides for form mode, intent type and
 * the number of pages to keep. The constructors accept a plain id, typed overrides, a JSON value
 * holding the id, or a JSON object with "intent", "mode", "type" and "pagesToKeep" fields. Every
 * constructor assigns Id through its setter, which keeps IsFullyQualified in step.
 */
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class IntentProperty : ActionProperty
    {
        private string _id;

        public string Id
        {
            get => _id;
            // The setter is the only place IsFullyQualified changes, so the two always agree:
            // "app.open" counts as qualified, while "open", an empty string and null do not.
            set
            {
                _id = value;
                IsFullyQualified = !string.IsNullOrEmpty(_id) && _id.Contains(".");
            }
        }
        public FormState? Mode { get; }
        public IntentType? Type { get; }
        public int? PagesToKeep { get; }

        /// <summary>
        /// True when any override is present; constructors given only an id leave all three null,
        /// so it returns false for them.
        /// </summary>
        public bool HasOverrides => Mode.HasValue
                                    || Type.HasValue
                                    || PagesToKeep.HasValue;

        /// <summary>
        /// Determines if the Intent is fully qualified with the AppID
        /// </summary>
        public bool IsFullyQualified { get; private set; }

        public IntentProperty(string intentId, FormState? modeOverride = null,
            IntentType? typeOverride = null, int? pagesToKeepOverride = null) : this(intentId)
        {
            Mode = modeOverride;
            Type = typeOverride;
            PagesToKeep = pagesToKeepOverride;
        }

        public IntentProperty(string intentId) : base(intentId)
        {
            Id = intentId;
        }

        public IntentProperty(string intentId, FormState mode) : this(intentId)
        {
            Mode = mode;
        }

        public IntentProperty(string intentId, FormState mode, IntentType intentType) : this(intentId, mode)
        {
            Type = intentType;
        }

        public IntentProperty(JValue intentIdJsonValue) : base(intentIdJsonValue)
        {
            Id = intentIdJsonValue.Value<string>();
        }

        public IntentProperty(JObject intentJsonObject) : base(intentJsonObject)
        {
            Id = intentJsonObject.Value<string>("intent");
            Mode = FormStateConverter.FromString(intentJsonObject.Value<string>("mode"));
            Type = IntentTypeConverter.FromString(intentJsonObject.Value<string>("type"));
            // Value<int?> gives null when the field is missing, so the page count stays unset.
            PagesToKeep = intentJsonObject.Value<int?>("pagesToKeep");
        }
    }
}
