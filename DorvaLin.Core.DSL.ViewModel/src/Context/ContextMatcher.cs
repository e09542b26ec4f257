/*
 * Decides whether an exported context can feed a form's imported entries, and whether a form's
 * context satisfies a set of match properties. Match walks the importing definition's entries and
 * resolves each one to an exported item, by role or as the main item. TryImportContextItem then
 * picks a check from the pair of runtime types: the item's type and the entry's definition type.
 * Object types, data-object selections and optional constraints must all agree before a
 * ContextItemImport is recorded. Matches handles the second question separately: it looks only at
 * the context's primary item and accepts when any one property fits.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using LorleRix.DomainEntity;
using IContextItem = DorvaLin.Core.Framework.Context.Item.IContextItem;
using ObjectType = DorvaLin.Core.DSL.Model.Data.ObjectType;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public class ContextMatcher : IContextMatcher
    {
        /// <summary>
        /// Consulted only when a data-object definition carries a constraint.
        /// </summary>
        private readonly ContextConstraintMatcher _contextConstraintMatcher;

        public ContextMatcher(ContextConstraintMatcher contextConstraintMatcher)
        {
            _contextConstraintMatcher = contextConstraintMatcher;
        }

        /// <summary>
        /// No host context is passed, so every entry is resolved against the exported items alone.
        /// </summary>
        public ContextMatch MatchTransitionContext(IExportedContext exportedContext, DorvaLin.Core.DSL.Model.Context.ContextDefinition transitionFormContextDefinition)
        {
            return Match(exportedContext, null, transitionFormContextDefinition);
        }

        /// <summary>
        /// The host form's context lets an entry reuse a host item that was itself imported from
        /// the same exported item.
        /// </summary>
        public ContextMatch MatchExtensionFormContext(IExportedContext hostFormSourceExportedContext, IContext hostFormContext, DorvaLin.Core.DSL.Model.Context.ContextDefinition extensionFormContextDefinition)
        {
            return Match(hostFormSourceExportedContext, hostFormContext, extensionFormContextDefinition);
        }

        /// <summary>
        /// Fails as soon as one mandatory entry cannot be imported. Optional entries that fail are
        /// skipped and leave no trace in the result.
        /// </summary>
        private ContextMatch Match(IExportedContext exportedContext, IContext importHostContext, DorvaLin.Core.DSL.Model.Context.ContextDefinition importingContextDefinition)
        {
            // A null definition or a null entry list behaves like an empty one and yields a match
            // without imports.
            var imports = importingContextDefinition?.ImportedEntries ?? Enumerable.Empty<ContextEntryDefinition>();
            ContextItemImport contextItemImport = null;
            List<ContextItemImport> contextItemImports = null;

            foreach (ContextEntryDefinition imported in imports)
            {
                // A true result with a null import is treated as a failure.
                if (!TryImport(exportedContext, importHostContext, imported, out ContextItemImport import) || import == null)
                {
                    if (imported.Optional)
                    {
                        continue;
                    }

                    return ContextMatch.Unsuccessful;
                }

                // Imports are collected without creating a list until a second one arrives. For
                // example, with imports A, B and C: after A the single field holds A; B moves both
                // into a new list [A, B] and clears the field; C is appended, giving [A, B, C].
                if (contextItemImports != null)
                {
                    contextItemImports.Add(import);
                    continue;
                }

                if (contextItemImport != null)
                {
                    contextItemImports = new List<ContextItemImport> { contextItemImport, import };
                    contextItemImport = null;
                    continue;
                }

                contextItemImport = import;
            }

            // Exactly one of the list or the single field is set when anything was imported, which
            // chooses the ContextMatch factory method.
            if (contextItemImports != null)
            {
                return ContextMatch.CreateWithImports(exportedContext, contextItemImports);
            }
            if (contextItemImport != null)
            {
                return ContextMatch.CreateWithImport(exportedContext, contextItemImport);
            }

            return ContextMatch.CreateWithoutImports(exportedContext);
        }

        private bool TryImport(IExportedContext exportedContext, IContext importHostContext, ContextEntryDefinition imported, out ContextItemImport contextItemImport)
        {
            IContextItem exportedContextItem = null;
            contextItemImport = null;

            // An entry without a role takes the exported context's main item. An entry with a role
            // needs a matching item under that role. A null exported context resolves every entry
            // to no item.
            if (string.IsNullOrEmpty(imported.Role))
            {
                exportedContextItem = exportedContext?.Main ?? null;
            }
            else if (exportedContext == null || !exportedContext.TryGetWithRole(imported.Role, out exportedContextItem))
            {
                exportedContextItem = null;
            }

            if (exportedContextItem == null)
            {
                return false;
            }

            if (importHostContext != null)
            {
                // Finds the host item whose import source is this exact exported item; the
                // comparison is by reference, since both sides are interface-typed. That host item
                // is tried first, so an extension form sees the host's version of the item.
                IContextItem importingHostContextItem = importHostContext.FirstOrDefault(hostContextItem => hostContextItem.Value.ImportSource == exportedContextItem).Value;
                if (importingHostContextItem != null && TryImportContextItem(importingHostContextItem, imported, out contextItemImport))
                {
                    return true;
                }
            }

            // This fallback runs when there is no host context, when no host item came from this
            // exported item, or when the host item does not import.
            return TryImportContextItem(exportedContextItem, imported, out contextItemImport);
        }

        /// <summary>
        /// The first type pair that fits decides the result; a failed check there does not go on to
        /// later pairs. DataObjectContextItem is tested before IMassDataContextItem, so an item
        /// that is both goes through the data-object check.
        /// </summary>
        private bool TryImportContextItem(IContextItem exported, ContextEntryDefinition imported, out ContextItemImport contextItemImport)
        {
            contextItemImport = null;

            if (exported == null)
            {
                return false;
            }

            if (TypesMatch<DataObjectContextItem, DataObjectContextItemDefinition>(exported, imported.Item))
            {
                return TryImportDataObjectContextItem((DataObjectContextItem)exported, imported, (DataObjectContextItemDefinition)imported.Item, out contextItemImport);
            }
            if (TypesMatch<IMassDataContextItem, DataObjectContextItemDefinition>(exported, imported.Item))
            {
                return TryImportSelectedMassDataContextItem((IMassDataContextItem)exported, imported, (DataObjectContextItemDefinition)imported.Item, out contextItemImport);
            }
            if (TypesMatch<IMassDataContextItem, MassDataContextItemDefinition>(exported, imported.Item))
            {
                return TryImportMassDataContextItem((IMassDataContextItem)exported, imported, (MassDataContextItemDefinition)imported.Item, out contextItemImport);
            }
            // A data-object item feeding a dossier definition is accepted without any type or
            // constraint check.
            if (TypesMatch<DataObjectContextItem, DossierMassDataContextItemDefinition>(exported, imported.Item))
            {
                contextItemImport = new ContextItemImport(imported.Name, exported);
                return true;
            }
            if (TypesMatch<ViewObjectContextItem, ViewObjectContextItemDefinition>(exported, imported.Item))
            {
                contextItemImport = new ContextItemImport(imported.Name, exported);
                return true;
            }

            return false;
        }

        private bool TryImportDataObjectContextItem(DataObjectContextItem dataObjectContextItem, ContextEntryDefinition importedEntry, DataObjectContextItemDefinition importedItem, out ContextItemImport contextItemImport)
        {
            contextItemImport = null;
            ICoreDataObject exportedDataObject = dataObjectContextItem.DataObject;

            if (exportedDataObject == null)
            {
                // An item with no data object of its own is judged by the selection of the
                // mass-data item it was imported from. The import still records the data-object
                // item itself.
                if (dataObjectContextItem.ImportSource is IMassDataContextItem importSourceAsMassDataContextItem && importSourceAsMassDataContextItem.SelectedDataObject != null)
                {
                    exportedDataObject = importSourceAsMassDataContextItem.SelectedDataObject;
                }
            }

            if (exportedDataObject != null && AcceptsDataObject(exportedDataObject, importedItem))
            {
                contextItemImport = new ContextItemImport(importedEntry.Name, dataObjectContextItem);
            }

            return contextItemImport != null;
        }

        private bool TryImportSelectedMassDataContextItem(IMassDataContextItem exportedMassDataContextItem, ContextEntryDefinition importedEntry, DataObjectContextItemDefinition importedItem, out ContextItemImport contextItemImport)
        {
            contextItemImport = null;

            // Nothing selected means no import, whatever the definition would accept.
            if (exportedMassDataContextItem.SelectedDataObject != null && AcceptsDataObject(exportedMassDataContextItem.SelectedDataObject, importedItem))
            {
                contextItemImport = new ContextItemImport(importedEntry.Name, exportedMassDataContextItem);
            }

            return contextItemImport != null;
        }

        private bool TryImportMassDataContextItem(IMassDataContextItem exportedMassDataContextItem, ContextEntryDefinition importedEntry, MassDataContextItemDefinition importedItem, out ContextItemImport contextItemImport)
        {
            contextItemImport = null;

            if (MassDataContextMatches(exportedMassDataContextItem, importedItem))
            {
                contextItemImport = new ContextItemImport(importedEntry.Name, exportedMassDataContextItem);
            }

            return contextItemImport != null;
        }

        /// <summary>
        /// Tests type pairs in order and returns at the first pair that fits, so a type mismatch
        /// there returns false without trying later pairs. Most pairs compare object types through
        /// AcceptsObjectType. A link definition compares its TargetObjectType against the item's
        /// ObjectType.
        /// </summary>
        private bool MassDataContextMatches(IMassDataContextItem exported, MassDataContextItemDefinition imported)
        {
            if (TypesMatch<DataObjectMassDataContextItem, DataObjectMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((DataObjectMassDataContextItem)exported).ObjectType;
                ObjectType importedObjectType = ((DataObjectMassDataContextItemDefinition)imported).ObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            if (TypesMatch<IMassDataContextItemWithObjectType, DataObjectMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((IMassDataContextItemWithObjectType)exported).ObjectType;
                ObjectType importedObjectType = ((DataObjectMassDataContextItemDefinition)imported).ObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            if (TypesMatch<ICustomMassDataContextItem, DataObjectMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((ICustomMassDataContextItem)exported).ObjectType;
                ObjectType importedObjectType = ((DataObjectMassDataContextItemDefinition)imported).ObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            if (TypesMatch<LinkMassDataContextItem, LinkMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((LinkMassDataContextItem)exported).ObjectType;
                ObjectType importedObjectType = ((LinkMassDataContextItemDefinition)imported).TargetObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            if (TypesMatch<LastUsedMassDataContextItem, LastUsedMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((LastUsedMassDataContextItem)exported).ObjectType;
                ObjectType importedObjectType = ((LastUsedMassDataContextItemDefinition)imported).ObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            if (TypesMatch<LastUsedMassDataContextItem, DataObjectMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((LastUsedMassDataContextItem)exported).ObjectType;
                ObjectType importedObjectType = ((DataObjectMassDataContextItemDefinition)imported).ObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            if (TypesMatch<FavoriteMassDataContextItem, DataObjectMassDataContextItemDefinition>(exported, imported))
            {
                ObjectType exportedObjectType = ((FavoriteMassDataContextItem)exported).ObjectType;
                ObjectType importedObjectType = ((DataObjectMassDataContextItemDefinition)imported).ObjectType;
                return AcceptsObjectType(exportedObjectType, importedObjectType);
            }
            // Dossier items match dossier definitions with no type comparison.
            if (TypesMatch<DossierMassDataContextItem, DossierMassDataContextItemDefinition>(exported, imported))
            {
                return true;
            }
            // Only a definition of exactly the base type accepts any mass-data item. Subclass
            // definitions that reached this point get false.
            if (imported.GetType() == typeof(MassDataContextItemDefinition))
            {
                return true;
            }

            return false;
        }

        private bool TypesMatch<TExportedType, TImportedDefinitionType>(IContextItem exported, ContextItemDefinition imported)
            where TExportedType : DorvaLin.Core.Framework.Context.Item.IContextItem
            where TImportedDefinitionType : ContextItemDefinition
        {
            return exported is TExportedType && imported is TImportedDefinitionType;
        }

        private bool AcceptsObjectType(ObjectType exportedObjectType, ObjectType importedObjectType)
        {
            // A definition without an object type accepts everything. Otherwise the types are
            // compared with Equals, unlike IsMatchingObjectType, which compares names.
            return importedObjectType == null || importedObjectType.Equals(exportedObjectType);
        }

        private bool AcceptsDataObject(ICoreDataObject exportedDataObject, DataObjectContextItemDefinition imported)
        {
            return IsMatchingObjectType(exportedDataObject.ObjectType, imported) && MatchesConstraint(exportedDataObject, imported);
        }

        private bool IsMatchingObjectType(ObjectType exportedObjectType, DataObjectContextItemDefinition imported)
        {
            // Compares types by Name. An exported object with no type passes only when the
            // definition names no type either.
            return imported.ObjectType == null || (exportedObjectType != null && imported.ObjectType.Name.Equals(exportedObjectType.Name));
        }

        private bool MatchesConstraint(ICoreDataObject dataObject, DataObjectContextItemDefinition contextItemDefinition)
        {
            if (contextItemDefinition.Constraint == null)
            {
                return true;
            }
            return _contextConstraintMatcher.Matches(contextItemDefinition.Constraint, dataObject);
        }

        /// <summary>
        /// No properties, or an empty set, puts no restriction on the context. Otherwise the
        /// context needs a primary item, and a single fitting property is enough. For example,
        /// properties {DossierMassDataContext, LinkMassDataContext} accept a context whose primary
        /// item is a dossier item, whatever its link types.
        /// </summary>
        public bool Matches(IContext context, FormState state, ContextMatchProperties contextMatchProperties)
        {
            if (contextMatchProperties == null || !contextMatchProperties.Any())
            {
                return true;
            }

            if (!context.TryGetPrimary<IContextItem>(out IContextItem primaryContextItem))
            {
                return false;
            }

            return contextMatchProperties.Any(property => MatchesProperty(primaryContextItem, state, property));
        }

        private bool MatchesProperty(IContextItem contextItem, FormState state, ContextMatchProperty contextMatchProperty)
        {
            switch (contextMatchProperty.ContextMatchType)
            {
                case ContextMatchType.ObjectTypeContext:
                    return MatchesObjectTypeContext(contextItem, contextMatchProperty);
                case ContextMatchType.DataObjectContext:
                    // Only the data-object case also checks the form state; the other cases ignore
                    // it.
                    return MatchesDataObjectContext(contextItem, contextMatchProperty) && MatchesState(state, contextMatchProperty.Mode);

                case ContextMatchType.MassDataContext:
                    return MatchesMassDataContext(contextItem, contextMatchProperty);
                case ContextMatchType.DataObjectMassDataContext:
                    return MatchesDataObjectMassDataContext(contextItem, contextMatchProperty);
                case ContextMatchType.DossierMassDataContext:
                    return MatchesDossierMassDataContext(contextItem);
                case ContextMatchType.LinkMassDataContext:
                    return MatchesLinkMassDataContext(contextItem, contextMatchProperty);

                // Match types not listed here never match.
                default:
                    return false;
            }
        }

        private bool MatchesObjectTypeContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            // Either a data-object item or a mass-data item whose type is named by the property
            // will do.
            return MatchesDataObjectContext(contextItem, contextMatchProperty) || MatchesMassDataContext(contextItem, contextMatchProperty);
        }

        private bool MatchesDataObjectContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            if (contextItem is DataObjectContextItem)
            {
                return MatchesObjectType(((DataObjectContextItem)contextItem).ObjectType, contextMatchProperty);
            }

            return false;
        }

        private bool MatchesMassDataContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            // An untyped mass-data item needs the "*" wildcard among the property's names. A typed
            // one can match on its object type name instead.
            return MatchesGenericMassDataContext(contextItem, contextMatchProperty) || MatchesMassDataWithObjectTypeContext(contextItem, contextMatchProperty);
        }

        private bool MatchesGenericMassDataContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            return contextItem is IMassDataContextItem && AcceptsAllObjectTypeNames(contextMatchProperty);
        }

        private bool MatchesMassDataWithObjectTypeContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            if (contextItem is IMassDataContextItemWithObjectType)
            {
                return MatchesObjectType(((IMassDataContextItemWithObjectType)contextItem).ObjectType, contextMatchProperty);
            }

            return false;
        }

        private bool MatchesDataObjectMassDataContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            // A data-object mass-data item whose type is not named falls through to the custom
            // mass-data check rather than failing at once.
            if (contextItem is DataObjectMassDataContextItem && MatchesObjectType(((DataObjectMassDataContextItem)contextItem).ObjectType, contextMatchProperty))
            {
                return true;
            }
            if (contextItem is ICustomMassDataContextItem)
            {
                return MatchesObjectType(((ICustomMassDataContextItem)contextItem).ObjectType, contextMatchProperty);
            }

            return false;
        }

        private bool MatchesDossierMassDataContext(IContextItem contextItem)
        {
            return contextItem is DossierMassDataContextItem;
        }

        private bool MatchesLinkMassDataContext(IContextItem contextItem, ContextMatchProperty contextMatchProperty)
        {
            if (contextItem is LinkMassDataContextItem)
            {
                LinkMassDataContextItem linkMassDataContextItem = (LinkMassDataContextItem)contextItem;
                // The source and target types are checked against the property's separate source
                // and target names, and both must match.
                return MatchesObjectType(linkMassDataContextItem.SourceObjectType, contextMatchProperty.SourceObjectTypeName)
                       && MatchesObjectType(linkMassDataContextItem.ObjectType, contextMatchProperty.TargetObjectTypeName);
            }

            return false;
        }

        private bool MatchesObjectType(ObjectType objectType, ContextMatchProperty contextMatchProperty)
        {
            // The item matches when any one of the property's names fits its type.
            return contextMatchProperty.ObjectTypeNames.Any(objectTypeName => MatchesObjectType(objectType, objectTypeName));
        }

        private bool MatchesObjectType(DorvaLin.Core.DSL.Model.Data.ObjectType objectType, ObjectTypeName objectTypeNameFromContextProperty)
        {
            // A name of "*" matches any object type.
            return objectType.Name == objectTypeNameFromContextProperty || objectTypeNameFromContextProperty == "*";
        }

        private bool AcceptsAllObjectTypeNames(ContextMatchProperty contextMatchProperty)
        {
            return contextMatchProperty.ObjectTypeNames.Contains("*");
        }

        private bool MatchesState(FormState state, FormState? contextMatchFormState)
        {
            // A property without a mode matches a form in any state.
            return !contextMatchFormState.HasValue || contextMatchFormState.Value == state;
        }
    }
}
