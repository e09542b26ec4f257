/*
 * Holds an object type's metadata and its fields keyed by name. A description, a schema, sync info
 * and address relations are merged in by ConfigureMetadata, in that order. The schema step creates
 * or refreshes FieldDefinitions and then links a type-status field to its status field.
 * Permissions come from the description, can be replaced by sync info, and are then narrowed by
 * the suppression flags into the Can* checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.Model.Data
{
    public class ObjectTypeDefinition : IObjectTypeDefinition
    {
        /// <summary>
        /// Replaced as a whole by SetFields, or updated in place by AddField and ExtendField;
        /// Fields exposes this same dictionary.
        /// </summary>
        private Dictionary<FieldName, FieldDefinition> _fields;

        private bool _suppressCreation;
        private bool _supressEditing;
        private IObjectTypeIconDefinition _icons;

        public string AppId { get; }

        public ObjectType ObjectType { get; }

        public string TableSign { get; internal set; }

        public ILinkDescriptions LinkDescriptions { get; internal set; } = new LinkDescriptions();

        public IReadOnlyDictionary<FieldName, FieldDefinition> Fields => _fields;

        public IReadOnlyList<ObjectTypeName> PrimaryLinkParenTypeNames { get; internal set; } = Array.Empty<ObjectTypeName>();

        public IReadOnlyList<ObjectTypeName> MandatoryPrimaryLinkParenTypeNames { get; internal set; } = Array.Empty<ObjectTypeName>();

        public bool IsUserSensitive { get; internal set; }

        public DataObjectTypePermission DataObjectTypePermission { get; private set; }

        /// <summary>
        /// The Can* checks rely on the permission enum being ordered from READ up to DELETE;
        /// creation and editing can also be switched off by the suppression flags from
        /// ConfigureMetadata.
        /// </summary>
        public bool CanRead => DataObjectTypePermission >= DataObjectTypePermission.READ;
        public bool CanCreate => !_suppressCreation && (DataObjectTypePermission >= DataObjectTypePermission.INSERT);
        public bool CanEdit => !_supressEditing && (DataObjectTypePermission >= DataObjectTypePermission.EDIT);
        public bool CanDelete => DataObjectTypePermission >= DataObjectTypePermission.DELETE;

        public bool IsTaggable { get; internal set; }

        public bool IsLinkable { get; internal set; }

        public string DisplayNamePlural { get; internal set; }

        public string DisplayNameSingular { get; internal set; }

        public FieldName CurrencyFieldName { get; private set; }

        public bool IsAutoNumberEnabled { get; internal set; }

        public FieldName AutoNumberField { get; internal set; }

        public IReadOnlyList<DisplayColumn> DefaultViewDisplayColumns { get; internal set; }

        public IReadOnlyList<SortOrderColumn> DefaultViewOrderColumns { get; internal set; }

        public IReadOnlyList<FieldName> SearchColumnNames { get; internal set; }

        public SyncInfo SyncInfo { get; internal set; }

        public IReadOnlyList<ObjectTypeName> HiddenTargetLinks { get; internal set; }

        public IReadOnlyList<LinkHierarchyDescription> LinkHierarchyDescriptions { get; internal set; }

        /// <summary>
        /// Derived from DependentParentType, so setting that parent is what makes the type
        /// dependent.
        /// </summary>
        public bool IsDependent { get { return DependentParentType != null; } }

        public ObjectType DependentParentType { get; set; }

        public SummaryDefinition Summary { get; internal set; }

        public IReadOnlyCollection<ContextMenuItemDefinition> ContextMenuItems { get; set; }

        /// <summary>
        /// Lazily creates and caches a definition without icon hashes when none was assigned.
        /// </summary>
        public IObjectTypeIconDefinition Icons
        {
            get => _icons ?? (

                       _icons = new ObjectTypeIconDefinition(
                           objectType: this.ObjectType,
                           recordIconHash: null,
                           viewIconHash: null,
                           linkWithIconHash: null));
            internal set => _icons = value;
        }

        public IReadOnlyList<ReadonlyColumnRule> ReadonlyColumnRules { get; internal set; }

        public ObjectTypeDefinition(string appId, ObjectType objectType)
        {
            AppId = appId;
            ObjectType = objectType;
            _fields = new Dictionary<FieldName, FieldDefinition>();
        }

        /// <summary>
        /// Distinct keeps the first definition for each name, and the comparer logs each duplicate
        /// it finds. The currency field is recomputed only here, so fields added later through
        /// AddField or the schema do not change it.
        /// </summary>
        internal void SetFields(IEnumerable<FieldDefinition> fieldList)
        {
            _fields = fieldList.Distinct(ObjectTypeFieldDefinitionComparer.Default)
                               .ToDictionary(f => f.FieldName);
            DetermineCurrencyField();
        }

        public void AddField(FieldDefinition fieldDefinition)
        {
            // Replaces any existing field with the same name; the last one added wins, unlike
            // SetFields.
            _fields[fieldDefinition.FieldName] = fieldDefinition;
        }

        /// <summary>
        /// The order matters. Sync info comes after the description so it can replace the
        /// permission. Address relations come after the schema so that fields added from the schema
        /// receive them too. A null argument skips its step and keeps the earlier values.
        /// </summary>
        void IObjectTypeDefinition.ConfigureMetadata(
            DataObjectDescription dataObjectDescription,
            Schema schema,
            SyncInfo syncInfo,
            AddressFieldRelationList addressFieldRelations,
            bool suppressCreation,
            bool suppressEditing)
        {
            if (dataObjectDescription != null)
            {
                ExtendWithDataObjectDescription(dataObjectDescription);
            }

            if (schema != null)
            {
                ExtendWithSchema(schema);
            }

            if (syncInfo != null)
            {
                ExtendWithSyncInfo(syncInfo);
            }

            if (addressFieldRelations != null)
            {
                ExtendWithAddressFieldRelations(addressFieldRelations);
            }

            _suppressCreation = suppressCreation;
            _supressEditing = suppressEditing;
        }

        private void ExtendWithDataObjectDescription(DataObjectDescription dataObjectDescription)
        {
            DataObjectTypePermission = dataObjectDescription.DataObjectTypePermission;
            
            IsUserSensitive = dataObjectDescription.IsUserSensitive;

            LinkDescriptions = dataObjectDescription.LinkDescriptions;

            HiddenTargetLinks = dataObjectDescription.HiddenTargetLinks;

            // Falls back to the type name when the description gives no display name.
            DisplayNamePlural = dataObjectDescription.DisplayNamePlural ?? (string) ObjectType.Name;

            DisplayNameSingular = dataObjectDescription.DisplayNameSingular ?? (string) ObjectType.Name;

            PrimaryLinkParenTypeNames = dataObjectDescription.PrimaryLinkParenTypeNames;
            MandatoryPrimaryLinkParenTypeNames = dataObjectDescription.MandatoryPrimaryLinkParenTypeNames;

            LinkHierarchyDescriptions = dataObjectDescription.LinkHierarchyDescriptions;

            IsLinkable = dataObjectDescription.IsLinkable;
            IsTaggable = dataObjectDescription.IsTaggable;

            IsAutoNumberEnabled = dataObjectDescription.IsAutoNumberEnabled;
            AutoNumberField = dataObjectDescription.AutoNumberField;

            DefaultViewDisplayColumns = dataObjectDescription.DefaultViewDisplayColumns;
            DefaultViewOrderColumns = dataObjectDescription.DefaultViewOrderColumns;

            SearchColumnNames = dataObjectDescription.SearchColumnNames;

            TableSign = dataObjectDescription.TableSign;

            ReadonlyColumnRules = dataObjectDescription.ReadonlyColumnRules;
        }

        private void ExtendWithSchema(Schema schema)
        {
            foreach (var fieldDescription in schema)
            {
                ExtendField(fieldDescription);
            }

            // Links the status field to the type field only when both exist and the type field is
            // a type-status suggest field; otherwise the status field keeps its current link.
            if (!Fields.TryGetValue(FieldNames.GwsType, out var typeFieldDefinition))
                return;

            if (!Fields.TryGetValue(FieldNames.GwsStatus, out var statusFieldDefinition))
                return;

            if (!typeFieldDefinition.IsTypeStatusSuggest())
                return;

            statusFieldDefinition.TypeFieldDefinition = typeFieldDefinition;
        }

        /// <summary>
        /// An existing field is refreshed in place, and a new schema field is added. When the
        /// constructor throws ArgumentException, as it does for an unknown type name, the field is
        /// left out without notice.
        /// </summary>
        private void ExtendField(FieldDescription fieldDescription)
        {
            try
            {
                if (Fields.TryGetValue(fieldDescription.FieldName, out var fieldDefinition))
                {
                    fieldDefinition.SetSchemaData(fieldDescription);
                }
                else
                {
                    AddField(new FieldDefinition(fieldDescription));
                }
            }
            catch (ArgumentException)
            {
            }
        }

        private void ExtendWithSyncInfo(SyncInfo syncInfo)
        {
            SyncInfo = syncInfo;
            
            // Only when the sync record service is required does the sync permission replace the
            // one from the description.
            if (SyncInfo.IsUseOfSyncRecordServiceRequired)
            {
                DataObjectTypePermission = syncInfo.DataObjectTypePermissions;
            }
        }

        private void ExtendWithAddressFieldRelations(AddressFieldRelationList addressFieldRelations)
        {
            if (addressFieldRelations.Objects == null)
                return;

             foreach (var afr in addressFieldRelations.Objects)
             {
                 // Relations naming fields this type does not have are ignored.
                 if (!Fields.TryGetValue((FieldName) afr.FieldName, out var fieldDefinition))
                     continue;
                 
                 fieldDefinition.AddressFieldRelation = afr;
             }
        }

        /// <summary>
        /// SingleOrDefault throws InvalidOperationException when more than one field matches, which
        /// is caught and treated as no currency field. So a name is set only when exactly one
        /// String field has the Currency custom type.
        /// </summary>
        private void DetermineCurrencyField()
        {
            try
            {
                CurrencyFieldName = Fields.Values.SingleOrDefault
                    (field =>
                         (field.FieldType == FieldType.String) &&
                         (field.CustomFieldType == CustomFieldType.Currency)
                    )?
                                          .FieldName;
            }
            catch (InvalidOperationException)
            {
                CurrencyFieldName = null;
            }
        }
    }
}
