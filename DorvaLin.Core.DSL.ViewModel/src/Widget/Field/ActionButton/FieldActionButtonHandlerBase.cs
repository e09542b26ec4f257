/*
 * Base for field action button handlers. Subclasses build a field's button view model and can
 * fetch the data object of the context's primary item.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton
{
    public abstract class FieldActionButtonHandlerBase : IFieldActionButtonHandler
    {
        public abstract FieldActionButtonViewModel CreateActionButton(IObjectTypeDefinition objectTypeDefinition, IFieldDefinition fieldDefinition, IFieldViewModel fieldViewModel, IContext context);

        protected internal ICoreDataObject GetPrimaryCoreDataObject(IContext context)
        {
            // Returns null both for a null context and for a context that has no primary item
            // carrying a data object.
            if (context == null || !context.TryGetPrimary(out IContextItemWithDataObject dataObjectContext)) {
                return null;
            }

            return dataObjectContext.DataObject;
        }
    }
}
