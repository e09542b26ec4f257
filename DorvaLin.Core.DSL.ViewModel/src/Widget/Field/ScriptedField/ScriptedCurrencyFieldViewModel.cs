/*
 * Turns a script result into currency text for a read-only scripted field. GetDisplayValue accepts
 * a configuration object that carries an amount and a currency code. It also accepts a plain
 * double, string or big-number value, which is first converted to double; any other result gives
 * null. FormatCurrency formats the amount with the device's format culture and the currency symbol
 * blanked out. It then appends a currency code, taken from the session's settings when none is
 * supplied.
 */
using System;
using System.Globalization;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Interop;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;
using DorvaLin.Core.Framework.Scripting.ScriptedField;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
  public class ScriptedCurrencyFieldViewModel : ScriptedFieldViewModelBase<object>
  {
    private readonly ISession _session;
    private readonly IDeviceInfoProvider _deviceInfoProvider;

    public ScriptedCurrencyFieldViewModel(
      IMainThreadDispatcher mainThreadDispatcher,
      IScriptEvaluatorFactory scriptEvaluatorFactory,
      IImageProviders imageProviders,
      ISession session,
      IDeviceInfoProvider deviceInfoProvider)
      : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
    {
      _session = session;
      _deviceInfoProvider = deviceInfoProvider;
    }

    protected override string GetDisplayValue(object value)
    {
      switch (value)
      {
        // The configuration case is tested first, so a script that returns its own currency code
        // overrides the session default.
        case ScriptedCurrencyFieldConfiguration configuration:
          return FormatCurrency(configuration.Amount, configuration.Currency);
        case var _ when IsSupportedScriptedFieldType(value):
          return FormatCurrency((double) ScriptValueConverter.ConvertValue(value, typeof (double)));
        default:
          // A null display value makes the base class treat the field as having no value, which
          // can auto-hide it.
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

    private string FormatCurrency(double value, string currency = null)
    {
      // Both null and empty codes fall back to the session's general currency setting.
      if (string.IsNullOrEmpty(currency))
        currency = _session.Settings.General.CurrencySetting.CurrencyCode;
      // Clone gives a writable copy, so blanking the symbol never changes the culture's own format
      // info, which may be read-only.
      NumberFormatInfo numberFormat = (NumberFormatInfo) _deviceInfoProvider.FormatCulture.NumberFormat.Clone();
      numberFormat.CurrencySymbol = "";
      // For example, 1234.5 under en-US formats as "1,234.50" without the symbol, and becomes
      // "1,234.50 EUR" for currency "EUR". Trim removes any space the culture placed next to the
      // now-empty symbol.
      return value.ToString("C", (IFormatProvider) numberFormat).Trim() + " " + currency;
    }
  }
}
