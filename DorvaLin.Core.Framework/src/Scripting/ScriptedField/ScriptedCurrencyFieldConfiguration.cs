/*
 * Holds an amount and an optional currency for a scripted currency field and copies them to and
 * from a string dictionary under "amount" and "currency". Numbers are written and parsed with the
 * invariant culture so the stored text does not depend on the server locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.ScriptedField
{
    public class ScriptedCurrencyFieldConfiguration : ScriptSerializableObject
    {
        private const string KEY_AMOUNT = "amount";
        private const string KEY_CURRENCY = "currency";

        public double Amount { get; set; }
        public string Currency { get; set; }

        public ScriptedCurrencyFieldConfiguration()
        {
        }

        public ScriptedCurrencyFieldConfiguration(double amount, string currency)
        {
            Amount = amount;
            Currency = currency;
        }

        protected override void Serialize(IDictionary<string, string> outputValues)
        {
            // 1234.5 is stored as "1234.5" in every locale, and a null Currency writes no key.
            outputValues[KEY_AMOUNT] = Convert.ToString(Amount, CultureInfo.InvariantCulture);
            if (Currency != null)
            {
                outputValues[KEY_CURRENCY] = Currency;
            }
        }

        protected override void Deserialize(IDictionary<string, string> inputValues)
        {
            if (inputValues.TryGetValue(KEY_AMOUNT, out var amount))
            {
                Amount = Convert.ToDouble(amount, CultureInfo.InvariantCulture);
            }

            if (inputValues.TryGetValue(KEY_CURRENCY, out var currency))
            {
                Currency = currency;
            }
        }
    }
}
