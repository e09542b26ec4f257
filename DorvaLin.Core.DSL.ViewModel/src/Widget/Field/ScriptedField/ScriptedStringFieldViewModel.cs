/*
 * Shows the script's string result unchanged as the field text. A null or empty result counts as
 * no value, so the base class may auto-hide the field.
 */
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
  public class ScriptedStringFieldViewModel : ScriptedFieldViewModelBase<string>
  {
    public ScriptedStringFieldViewModel(
      IMainThreadDispatcher mainThreadDispatcher,
      IScriptEvaluatorFactory scriptEvaluatorFactory,
      IImageProviders imageProviders)
      : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
    {
    }

    protected override string GetDisplayValue(string value) => value;
  }
}
