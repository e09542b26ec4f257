/*
 * Returns a context item for a form state, built from an imported item definition and an exported
 * context item.
 */
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.Framework.Context
{
    public interface IContextItemImporter
    {
        IContextItem Import(
            FormState formState,
            ContextItemDefinition importedContextItemDefinition,
            IContextItem exportedContextItem);
    }
}
