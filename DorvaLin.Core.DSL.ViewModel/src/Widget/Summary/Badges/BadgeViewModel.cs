/*
 * Keeps the badge's Text in step with the definition's Label, which is evaluated as a script
 * against the owner form's script context. ApplyContext has to run first: it builds the evaluator,
 * subscribes to its changes and sets the initial text. Later value changes refresh the text in the
 * background, and OnUnload releases the evaluator.
 */
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges
{
    public class BadgeViewModel : BadgeViewModelBase<IBadgeDefinition>
    {
        private IValueEvaluator<string> _textEvaluator;

        #region -- Constructors, Destructors --

        public BadgeViewModel(IScriptEvaluatorFactory scriptEvaluatorFactory, IMainThreadDispatcher mainThreadDispatcher)
            : base(scriptEvaluatorFactory, mainThreadDispatcher)
        {
        }

        #endregion

        #region -- IBadge Implementation --

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            if (Definition == null)
            {
                return;
            }

            // The lambda reads OwnerForm each time it is called, so a missing form yields a null
            // context instead of throwing.
            _textEvaluator = ScriptEvaluatorFactory.CreateForScriptableProperty(() => OwnerForm?.ScriptContext, Definition.Label);
            _textEvaluator.ValueChanged += OnTextChanged;

            await UpdateTextAsync(initialUpdate: true);
        }

        #endregion

        #region -- Non-Public Members --

        #region Script Handling

        private void OnTextChanged(IValueEvaluator valueEvaluator)
        {
            // The handler returns void, so the update is started here without being awaited.
            UpdateTextAsync(initialUpdate: false).Forget();
        }

        private async Task UpdateTextAsync(bool initialUpdate)
        {
            await UpdateFromScriptAsync(_textEvaluator, initialUpdate, SetText);
        }

        #endregion

        #region Context Handling

        public override void OnUnload()
        {
            // The evaluator stays null if ApplyContext never ran or the definition was null.
            if (_textEvaluator != null)
            {
                _textEvaluator.OnUnload();
                _textEvaluator = null;
            }

            base.OnUnload();
        }

        #endregion

        private IScriptContext GetScriptContext()
        {
            return OwnerForm?.ScriptContext;
        }
        #endregion
        private void SetText(string text)
        {
            // A null script result becomes an empty string, so Text is never set to null here.
            Text = text ?? string.Empty;
        }
    }
}
