/*
 * Provides the plain text field that the mail and phone fields derive from. Its value editor is a
 * string editor that reads the current value and field definition through delegates. Emptiness is
 * widened so that both null and the empty string count as empty.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class StringFieldViewModel : FieldWithValueEditorViewModel<string>
    {
        #region constructors

        public StringFieldViewModel(
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        #endregion


        #region overrides

        protected override bool IsEmptyValue(string value)
        {
            // Only null and "" are added; whitespace-only text such as " " is empty only if the
            // base says so.
            return base.IsEmptyValue(value) || string.IsNullOrEmpty(value);
        }

        protected override IFieldValueEditor<string> CreateValueEditor()
        {
            // The editor calls these delegates when it needs them, so it sees the current Value
            // and FieldDefinition rather than those at creation.
            return new StringFieldValueEditor(() => Value, () => FieldDefinition);
        }

        #endregion
    }
}
