/*
 * Turns a script result into date or date-time text for a read-only scripted field. A double,
 * DateTime or DateValue result is converted to DateTime and passed to the date formatter at short
 * length; any other result gives null. The definition's output type chooses the options: Date
 * shows the date only, and every other type shows date and time without seconds.
 */
using System;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Interop;
using static DorvaLin.Core.Framework.Scripting.Interop.ScriptValues;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
  public class ScriptedDateTimeFieldViewModel : ScriptedFieldViewModelBase<object>
  {
    private readonly IDateFormatter _dateFormatter;

    public ScriptedDateTimeFieldViewModel(
      IMainThreadDispatcher mainThreadDispatcher,
      IScriptEvaluatorFactory scriptEvaluatorFactory,
      IImageProviders imageProviders,
      IDateFormatter dateFormatter)
      : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
    {
      _dateFormatter = dateFormatter;
    }

    protected override string GetDisplayValue(object value)
    {
      if (IsSupportedScriptedFieldType(value))
        return FormatDate((DateTime) ScriptValueConverter.ConvertValue(value, typeof (DateTime)));
      return (string) null;
    }

    private bool IsSupportedScriptedFieldType(object scriptValue)
    {
      switch (scriptValue)
      {
        case double _:
        case DateTime _:
          return true;
        default:
          return scriptValue is DateValue;
      }
    }

    private string FormatDate(DateTime dateTime) => _dateFormatter.FormatDateTime(new DateTime?(dateTime), GetDateFormatOptions(), DateTimeFormatLength.Short);

    private DateTimeFormatOption GetDateFormatOptions() => Definition.OutputType != ScriptedFieldOutputType.Date ? DateTimeFormatOption.NoSeconds | DateTimeFormatOption.Complete : DateTimeFormatOption.DateOnly;
  }
}
