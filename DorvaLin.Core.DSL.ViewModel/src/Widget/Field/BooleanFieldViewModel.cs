/*
 * Holds a nullable boolean field whose value is flipped by a check box command. In read mode the
 * field is shown only when the base rule allows it and the value is true or the field is set to
 * show when empty.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    [UseAssociatedViewForAllSubclassesOf(typeof(BooleanFieldViewModel))]
    public class BooleanFieldViewModel : FieldViewModel<bool?>
    {
        /// <inheritdoc />
        protected override bool VisibleInReadMode => base.VisibleInReadMode && (Value == true || VisibleWhenEmpty);

        /// <inheritdoc />
        public ICommand CheckBoxClickedCommand => new SimpleCommand(CheckBoxClicked);

        /// <inheritdoc />
        public BooleanFieldViewModel(IMainThreadDispatcher mainThreadDispatcher,
                                     IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                     IImageProviders imageProviders,
                                     IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        private void CheckBoxClicked()
        {
            // Null and false both count as unchecked, so a click turns either into true, and true
            // turns into false; once clicked, the value is never null again.
            Value = !(Value == true);
        }
    }

}
