/*
 * Works out which fields the watch must load for each object type. ResolveAllFieldReferences walks
 * every form of every in-app definition; for each form whose context has a primary data object
 * item it adds standard fields, constraint fields and field widget references, then the fields
 * that virtual fields depend on, collecting them into one shared dictionary of sets per object
 * type. Only at the end is each set reduced to the fields the object type definition marks as
 * database fields. ResolveFields applies the same dependency expansion and database filter to a
 * given field list.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Definition;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Watch.Data
{
    public class WatchFieldResolver : IWatchFieldResolver
    {
        private readonly IWatchInAppDefinitionRepository _appDefinitionRepository;
        private readonly IVirtualFieldHandlerRepository _virtualFieldHandlerRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public WatchFieldResolver(IWatchInAppDefinitionRepository appDefinitionRepository, IVirtualFieldHandlerRepository virtualFieldHandlerRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _appDefinitionRepository = appDefinitionRepository;
            _virtualFieldHandlerRepository = virtualFieldHandlerRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Forms of the same object type merge into one set, so each type appears once with
        /// duplicate field names removed.
        /// </summary>
        public IDictionary<ObjectType, FieldName[]> ResolveAllFieldReferences()
        {
            Dictionary<ObjectType, ISet<FieldName>> fields = new Dictionary<ObjectType, ISet<FieldName>>();
            AddFieldsFromForms(fields);

            // Filtering happens after all collection, so virtual fields stay in the set long
            // enough for their dependencies to be resolved and are dropped only here.
            return fields.ToDictionary(kv => kv.Key, kv => FilterDatabaseFields(kv.Key, kv.Value).ToArray());
        }

        /// <summary>
        /// Expands the given fields through the virtual field handler repository, then keeps only
        /// database fields.
        /// </summary>
        public FieldName[] ResolveFields(ObjectType objectType, IEnumerable<FieldName> fields)
        {
            IEnumerable<FieldName> resolvedFields = _virtualFieldHandlerRepository.ResolveDependentFields(objectType.Name, fields);

            return FilterDatabaseFields(objectType, resolvedFields).ToArray();
        }

        private IEnumerable<FieldName> FilterDatabaseFields([NotNull] ObjectType objectType, [NotNull] IEnumerable<FieldName> fields)
        {
            // Without a definition for the type no filtering is possible, so every field is
            // returned unchanged.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out IObjectTypeDefinition definition))
            {
                return fields;
            }

            // Lazily filtered; callers materialize the result with ToArray.
            return fields.Where(field => IsDatabaseField(definition, field));
        }

        private bool IsDatabaseField([NotNull] IObjectTypeDefinition definition, FieldName field)
        {
            // A field missing from the definition is dropped, as is one present but not marked as
            // a database field.
            return definition.Fields.TryGetValue(field, out FieldDefinition fieldDefinition) && fieldDefinition.IsDatabaseField;
        }

        private void AddFieldsFromForms(Dictionary<ObjectType, ISet<FieldName>> fields)
        {
            // Flattens the forms of all in-app definitions into one sequence, so the same object
            // type can be met several times.
            foreach (FormDefinition form in _appDefinitionRepository.InAppDefinitions.SelectMany(app => app.Forms.Values))
            {
                ObjectType objectType = GetObjectTypeFromPrimaryDataObjectContext(form);

                if (objectType == null)
                {
                    // This form has no primary data object context, which means it does not represent a data object
                    continue;
                }

                // The order matters: AddResolvedVirtualFields reads the set built by the two calls
                // before it, including fields from earlier forms of the same type.
                AddStandardFields(fields, objectType);
                AddFieldsFromDataObjectForm(fields, objectType, form);
                AddResolvedVirtualFields(fields, objectType);
            }
        }

        /// <summary>
        /// Added for every data-object form, whether or not its widgets reference these fields; the
        /// set ignores repeats.
        /// </summary>
        private void AddStandardFields(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType)
        {
            // Standard fields needed for neo
            AddField(fields, objectType, FieldNames.Gguid);
            AddField(fields, objectType, FieldNames.UpdateTimestamp);
            AddField(fields, objectType, FieldNames.UpdateUser);

            // Standard fields needed for watch
            AddField(fields, objectType, FieldNames.DefaultCaption);
            AddField(fields, objectType, FieldNames.DefaultDescription);
        }

        private void AddFieldsFromDataObjectForm(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType, FormDefinition form)
        {
            // Add fields from form constraints
            AddFieldsFromConstraints(fields, objectType, form.Context);

            // Add fields from form widgets
            foreach (StateDefinition state in form.States.Values)
            {
                AddFieldsFromWidget(fields, objectType, state.Content);
            }
        }

        private void AddFieldsFromConstraints(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType, [CanBeNull] ContextDefinition formContext)
        {
            // Each null-conditional step turns a missing context or item list into null, which
            // AddFields ignores; items without a constraint are skipped.
            IEnumerable<FieldName> constraintFields = formContext?.GetItemsOfType<DataObjectContextItemDefinition>()?
                .Select(item => item.Constraint)
                .Where(constraint => constraint != null)
                .SelectMany(constraint => constraint.ReferencedFieldNames);

            AddFields(fields, objectType, constraintFields);
        }

        private void AddFieldsFromWidget(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType, [NotNull] IBaseWidgetDefinition widgetDefinition)
        {
            // Recursively collect inner widget fields
            foreach (IBaseWidgetDefinition child in widgetDefinition.CollectChildren())
            {
                // Recurses depth first, so fields of nested widgets are collected before the
                // widget's own reference.
                AddFieldsFromWidget(fields, objectType, child);
            }

            if (widgetDefinition is IFieldWidgetDefinition fieldWidgetDefinition)
            {
                // Field widgets without a reference or reference name contribute nothing.
                if (fieldWidgetDefinition.Ref?.Name != null)
                {
                    AddField(fields, objectType, fieldWidgetDefinition.Ref.Name);
                }
            }
        }

        private void AddResolvedVirtualFields(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType)
        {
            // Add fields that virtual fields depend on so these fields are available for calculation
            if (!fields.TryGetValue(objectType, out ISet<FieldName> objectTypeFields))
            {
                return;
            }

            // ToArray materializes the resolved fields before AddFields changes the same set, so
            // the set is not modified while a lazy result is still reading it.
            FieldName[] resolvedFields = _virtualFieldHandlerRepository.ResolveDependentFields(objectType.Name, objectTypeFields).ToArray();
            AddFields(fields, objectType, resolvedFields);
        }

        private void AddFields(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType, [CanBeNull] IEnumerable<FieldName> fieldNames)
        {
            // A null sequence, e.g. from a form without a context, adds nothing.
            if (fieldNames == null)
            {
                return;
            }

            foreach (FieldName fieldName in fieldNames)
            {
                AddField(fields, objectType, fieldName);
            }
        }

        private void AddField(Dictionary<ObjectType, ISet<FieldName>> fields, ObjectType objectType, FieldName fieldName)
        {
            // Creates the type's set on first use, so callers need not initialize the dictionary.
            if (!fields.ContainsKey(objectType))
            {
                fields.Add(objectType, new HashSet<FieldName>());
            }

            fields[objectType].Add(fieldName);
        }

        [CanBeNull]
        private ObjectType GetObjectTypeFromPrimaryDataObjectContext([CanBeNull] FormDefinition form)
        {
            // Returns null for a null form, a missing context or no primary data object item,
            // which the caller treats as a form without a data object.
            return form?.Context?.GetPrimaryItemOfType<DataObjectContextItemDefinition>()?.ObjectType;
        }
    }
}
