/*
 * Shows a rich-text script result and lets the user tap its links. Text exposes the evaluator's
 * current result directly. The display string is that text's ToString, or empty when there is
 * none. A tapped link runs its interaction request against the owning form through the executor,
 * wrapped in the base class's progress handling.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Text.RichTexts;
using DorvaLin.Core.Framework.Common.Text.RichTexts.Content;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
  public class ScriptedFormattedFieldViewModel : ScriptedFieldViewModelBase<RichText>
  {
    private readonly IInteractionRequestExecutor _interactionRequestExecutor;

    public RichText Text => ScriptValue;

    /// <summary>
    /// Each read of this property builds a new command instance around OnLinkTappedAsync.
    /// </summary>
    public IAsyncCommand<RichTextLink> LinkTapCommand => new AsyncCommand<RichTextLink>(new Func<RichTextLink, Task>(OnLinkTappedAsync));

    public ScriptedFormattedFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IImageProviders imageProviders, IInteractionRequestExecutor interactionRequestExecutor)
      : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
    {
      _interactionRequestExecutor = interactionRequestExecutor;
    }

    protected override void OnScriptValueChanged()
    {
      base.OnScriptValueChanged();
      // The base class only notifies Value and StringValue, so Text must be announced from this
      // hook.
      OnPropertyChanged(nameof (Text));
    }

    /// <summary>
    /// The parameter is ignored; Text reads the same evaluator result, so both give the same
    /// object.
    /// </summary>
    protected override string GetDisplayValue(RichText value) => Text?.ToString() ?? string.Empty;

    private async Task OnLinkTappedAsync(RichTextLink link) => await ExecuteWithProgressAsync(new Func<Task>(async () => await _interactionRequestExecutor.ExecuteAsync(OwnerForm, link.InteractionRequest)));
  }
}
