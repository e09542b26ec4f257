/*
 * Creates context items from a definition, optionally importing from a source item, with a generic
 * typed variant. It also creates specialized items: one for a single data object, mass data for a
 * data object or a view object, and custom mass data for an object type. The caption, summary and
 * table definition of the custom variant are optional and default to null.
 */
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context
{
    public interface IContextItemFactory
    {
        IContextItem CreateContextItem(ContextItemDefinition contextItemDefinition, IContextItem importSourceContextItem = null);
        TContextItem CreateContextItem<TContextItem>(ContextItemDefinition contextItemDefinition, IContextItem importSourceContextItem = null) where TContextItem : class, IContextItem;
        IDataObjectContextItem CreateDataObjectContextItem(ICoreDataObject coreDataObject);
        IMassDataContextItem CreateDossierMassDataContextItem(ICoreDataObject coreDataObject);
        IMassDataContextItem CreateViewContentMassDataContextItem(ICoreViewObject coreViewObject);
        ICustomMassDataContextItem CreateCustomMassDataContextItem(ObjectType objectType, string caption = null, SummaryDefinition summary = null, ContextItemTableDefinition tableDefinition = null);
    }
}
