/*
 * Turns a script result into number text using the device's format culture. GetDisplayValue
 * accepts a configuration object that carries a value and an optional number of decimal places. It
 * also accepts a plain double, string or big-number value, which is first converted to double; any
 * other result gives null. A given decimal count gets exactly that many digits, and otherwise up
 * to fifteen fraction digits are shown with trailing zeros dropped.
 */
using System;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Interop;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;
using DorvaLin.Core.Framework.Scripting.ScriptedField;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
  public class ScriptedNumberFieldViewModel : ScriptedFieldViewModelBase<object>
  {
    private readonly IDeviceInfoProvider _deviceInfoProvider;

    public ScriptedNumberFieldViewModel(
      IMainThreadDispatcher mainThreadDispatcher,
      IScriptEvaluatorFactory scriptEvaluatorFactory,
      IImageProviders imageProviders,
      IDeviceInfoProvider deviceInfoProvider)
      : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
    {
      _deviceInfoProvider = deviceInfoProvider;
    }

    protected override string GetDisplayValue(object value)
    {
      switch (value)
      {
        // The configuration case is tested first, so its decimal count is used.
        case ScriptedNumberFieldConfiguration configuration:
          return FormatNumber(configuration.Value, configuration.NumberOfDecimalPlaces);
        case var _ when IsSupportedScriptedFieldType(value):
          return FormatNumber((double) ScriptValueConverter.ConvertValue(value, typeof (double)));
        default:
          return (string) null;
      }
    }

    private bool IsSupportedScriptedFieldType(object scriptValue)
    {
      switch (scriptValue)
      {
        case double _:
        case string _:
          return true;
        default:
          return scriptValue is BigNumberValue;
      }
    }

    private string FormatNumber(double value, int? numberOfDecimalPlaces)
    {
      // Without a decimal count, the overload with optional fraction digits is used.
      if (!numberOfDecimalPlaces.HasValue)
        return FormatNumber(value);
      // For example, 3 places builds "{0:#,0.000}", so 1234.5 under en-US gives "1,234.500". A
      // negative count makes the string constructor throw.
      string fixFormat = "{0:#,0." + new string('0', numberOfDecimalPlaces.Value) + "}";
      return string.Format((IFormatProvider) _deviceInfoProvider.FormatCulture, fixFormat, (object) value);
    }

    /// <summary>
    /// Both the group separator and the decimal separator come from the culture. Under en-US,
    /// 1234.5 gives "1,234.5" and 2.0 gives "2".
    /// </summary>
    private string FormatNumber(double value) => string.Format((IFormatProvider) _deviceInfoProvider.FormatCulture, "{0:#,0.###############}", (object) value);
  }
}
