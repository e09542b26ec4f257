/*
 * Holds a number and an optional count of decimal places for a scripted number field. It copies
 * them to and from a string dictionary under "value" and "numberofdecimalplaces", using the
 * invariant culture both ways.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.ScriptedField
{
    public class ScriptedNumberFieldConfiguration : ScriptSerializableObject
    {
        private const string KEY_VALUE = "value";
        private const string KEY_DECIMAL_PLACES = "numberofdecimalplaces";

        public double Value { get; set; }
        public int? NumberOfDecimalPlaces { get; set; }

        public ScriptedNumberFieldConfiguration()
        {
        }

        public ScriptedNumberFieldConfiguration(double value, int? numberOfDecimalPlaces)
        {
            Value = value;
            NumberOfDecimalPlaces = numberOfDecimalPlaces;
        }

        protected override void Serialize(IDictionary<string, string> outputValues)
        {
            outputValues[KEY_VALUE] = Convert.ToString(Value, CultureInfo.InvariantCulture);
            // A null count writes no key, so the stored form keeps "unspecified" apart from an
            // explicit 0.
            if (NumberOfDecimalPlaces.HasValue)
            {
                outputValues[KEY_DECIMAL_PLACES] = Convert.ToString(NumberOfDecimalPlaces, CultureInfo.InvariantCulture);
            }
        }

        protected override void Deserialize(IDictionary<string, string> inputValues)
        {
            if (inputValues.TryGetValue(KEY_VALUE, out var value))
            {
                Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            // The null check makes a stored null act like a missing key, since Convert.ToInt32
            // would turn null into 0. "2" gives 2, while "2.5" throws a FormatException.
            if (inputValues.TryGetValue(KEY_DECIMAL_PLACES, out var decimalPlaces) && decimalPlaces != null)
            {
                NumberOfDecimalPlaces = Convert.ToInt32(decimalPlaces, CultureInfo.InvariantCulture);
            }
        }
    }
}
