/*
 * Collects the settings used to initialize a data object and turns them into a parameters object
 * through chained setter calls followed by Build. A builder can start empty or be seeded from
 * existing parameters, in which case the list and dictionary values are rebuilt so later additions
 * go into the builder's own collections. Build hands those same collections to a private
 * parameters class that exposes them as read-only views. Custom parameters are keyed by type, and
 * lookup through TryGetCustomParameter matches only the exact type used as the key.
 */
namespace DorvaLin.Core.Framework.Data.Initializer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using VelreRa.Data;
    using VelreRa.Extensions;

    using Data.Linking;
    using Data.Permission.Level;

    using LorleRix.DomainEntity;
    using IStreamProvider = VelreRa.Data.IStreamProvider;

    /// <summary>
    /// Every setter returns the same builder, so calls can be chained and finished with Build.
    /// </summary>
    public class DataObjectInitializationParametersBuilder
    {
        /// <summary>
        /// Stays null until set, and Build then substitutes an empty ancestor collection.
        /// </summary>
        private IAncestorCoreDataObjectCollection _ancestorDataObjects;
        private ICoreLinkDefinition _linkDefinitionFromDirectAncestor;
        private string _xrmType;
        /// <summary>
        /// Created on the first SetFieldValue call, so it stays null when no field is ever set.
        /// </summary>
        private Dictionary<FieldName, object> _optionalFields;
        private List<IDataObjectInitialPermissionEntry> _permissionsEntries;
        /// <summary>
        /// Nullable so that "not set" stays distinct from every real level.
        /// </summary>
        private CoreForeignAccessPermissionLevelType? _foreignAccessPermissionLevelType;
        private List<IDataObjectInitialLink> _links;
        private DataObjectInitialParents _parents;
        private IStreamProvider _streamProvider;
        /// <summary>
        /// Keyed by type, either the generic argument of SetCustomParameter or, when copied from
        /// other implementations, the value's runtime type.
        /// </summary>
        private Dictionary<Type, object> _customParameters;

        /// <summary>
        /// With no base parameters the builder starts with every value unset.
        /// </summary>
        public DataObjectInitializationParametersBuilder(IDataObjectInitializationParameters baseInitializationParameters = null)
        {
            if (baseInitializationParameters != null)
            {
                this.CopyValues(baseInitializationParameters);
            }
        }

        /// <summary>
        /// Ancestors, link definition, stream provider and XRM type are taken over as the same
        /// references, while permission entries, links and field values go into new collections
        /// owned by this builder.
        /// </summary>
        private void CopyValues(IDataObjectInitializationParameters baseInitializationParameters)
        {
            this._ancestorDataObjects = baseInitializationParameters.AncestorDataObjects;
            this._linkDefinitionFromDirectAncestor = baseInitializationParameters.LinkDefinitionFromDirectAncestor;
            // Fields are copied one by one into a fresh dictionary so edits through this builder
            // do not touch the base parameters.
            if (baseInitializationParameters.OptionalFields != null)
            {
                foreach (var field in baseInitializationParameters.OptionalFields)
                {
                    this.SetFieldValue(field.Key, field.Value);
                }
            }

            if (baseInitializationParameters.PermissionsEntries != null)
            {
                // A new list, so AddPermissionEntry appends here without changing the base
                // parameters' collection.
                this._permissionsEntries = new List<IDataObjectInitialPermissionEntry>(baseInitializationParameters.PermissionsEntries);
            }

            if (baseInitializationParameters.ForeignAccessPermissionLevel != null)
            {
                this._foreignAccessPermissionLevelType = baseInitializationParameters.ForeignAccessPermissionLevel;
            }

            if (baseInitializationParameters.Links != null)
            {
                // A new list, so AddLink appends here without changing the base parameters'
                // collection.
                this._links = new List<IDataObjectInitialLink>(baseInitializationParameters.Links);
            }

            if (baseInitializationParameters.Parents != null)
            {
                this._parents = new DataObjectInitialParents(baseInitializationParameters.Parents);
            }

            // Parameters built here keep their original keys. For other implementations, custom
            // parameters are keyed by their runtime type, whereas SetCustomParameter keys by the
            // generic type argument, so a copied entry may only be found under its concrete type.
            var builtParameters = baseInitializationParameters as DataObjectInitializationParameters;
            // The sequence is turned into an array once, so the Any check and the dictionary build
            // read the same items.
            var customParameters = baseInitializationParameters.CustomParameters.ToArray();
            if (builtParameters != null && builtParameters.CustomParameterEntries != null)
            {
                // Copied into a new dictionary, so SetCustomParameter on this builder does not
                // change the base parameters' entries.
                this._customParameters = new Dictionary<Type, object>(builtParameters.CustomParameterEntries);
            }
            else if (customParameters.Any())
            {
                // Null entries are dropped because they have no type to key on.
                this._customParameters = customParameters.Where(parameter => parameter != null)
                    .ToDictionarySafe(parameter => parameter.GetType());
            }

            this._streamProvider = baseInitializationParameters.StreamProvider;
            this._xrmType = baseInitializationParameters.XrmType;
        }

        /// <summary>
        /// Passing null is allowed; Build then falls back to an empty ancestor collection.
        /// </summary>
        public DataObjectInitializationParametersBuilder SetAncestors(IAncestorCoreDataObjectCollection ancestorDataObjects)
        {
            this._ancestorDataObjects = ancestorDataObjects;
            return this;
        }

        /// <summary>
        /// A null ancestor leaves any earlier ancestor collection in place instead of clearing it.
        /// </summary>
        public DataObjectInitializationParametersBuilder SetDirectAncestor(IDataObjectRepository dataObjectRepository, ICoreDataObject directAncestorCoreDataObject)
        {
            if (directAncestorCoreDataObject != null)
            {
                // The collection is built from the repository and the direct ancestor, and it
                // replaces anything set earlier through SetAncestors.
                this._ancestorDataObjects = new AncestorCoreDataObjectCollection(dataObjectRepository, directAncestorCoreDataObject);
            }

            return this;
        }

        public DataObjectInitializationParametersBuilder SetLinkDefinitionFromDirectAncestor(ICoreLinkDefinition linkDefinitionFromDirectAncestor)
        {
            this._linkDefinitionFromDirectAncestor = linkDefinitionFromDirectAncestor;
            return this;
        }

        /// <summary>
        /// Passing null drops every field set so far, including those from SetFieldValue; a later
        /// SetFieldValue then starts a fresh dictionary.
        /// </summary>
        public DataObjectInitializationParametersBuilder SetFieldValues(IDictionary<FieldName, object> fieldValues)
        {
            // A copy is taken so later changes to the caller's dictionary do not reach the built
            // parameters.
            this._optionalFields = fieldValues == null ? null : new Dictionary<FieldName, object>(fieldValues);
            return this;
        }

        public DataObjectInitializationParametersBuilder SetXrmType(string type)
        {
            this._xrmType = type;
            return this;
        }

        /// <summary>
        /// Setting the same name twice keeps the last value: SetFieldValue(a, 1) and then
        /// SetFieldValue(a, 2) leave a mapped to 2.
        /// </summary>
        public DataObjectInitializationParametersBuilder SetFieldValue(FieldName fieldName, object fieldValue)
        {
            if (this._optionalFields == null)
            {
                this._optionalFields = new Dictionary<FieldName, object>();
            }

            this._optionalFields[fieldName] = fieldValue;
            return this;
        }

        public DataObjectInitializationParametersBuilder AddPermissionEntry(GUID permissionOwnerGuid, CoreDirectPermissionLevelType level)
        {
            // An empty role id stands for an entry with no role.
            return this.AddPermissionEntry(permissionOwnerGuid, string.Empty, level);
        }

        /// <summary>
        /// Duplicates are not checked, so two calls with the same owner and role add two entries.
        /// </summary>
        public DataObjectInitializationParametersBuilder AddPermissionEntry(GUID permissionOwnerGuid, string roleId, CoreDirectPermissionLevelType level)
        {
            // A null owner is ignored, so the call is a no-op rather than adding an entry without
            // an owner.
            if (permissionOwnerGuid == null)
            {
                return this;
            }

            if (this._permissionsEntries == null)
            {
                this._permissionsEntries = new List<IDataObjectInitialPermissionEntry>();
            }

            this._permissionsEntries.Add(new DataObjectInitialPermissionEntry(permissionOwnerGuid, roleId, level));
            return this;
        }

        /// <summary>
        /// Takes a non-nullable level, so once a level is set this method cannot clear it back to
        /// "not set".
        /// </summary>
        public DataObjectInitializationParametersBuilder SetForeignAccessPermissionLevel(CoreForeignAccessPermissionLevelType levelType)
        {
            this._foreignAccessPermissionLevelType = levelType;
            return this;
        }

        /// <summary>
        /// Entries are appended without any null or duplicate check, in call order.
        /// </summary>
        public DataObjectInitializationParametersBuilder AddLink(ICoreDataObject sourceCoreDataObject, ICoreLinkDefinition linkDefinitionFromSource)
        {
            if (this._links == null)
            {
                this._links = new List<IDataObjectInitialLink>();
            }

            this._links.Add(new DataObjectInitialLink(sourceCoreDataObject, linkDefinitionFromSource));
            return this;
        }

        /// <summary>
        /// Replacing or adding the parent for a hierarchy id is left to DataObjectInitialParents;
        /// the builder only creates it on first use.
        /// </summary>
        public DataObjectInitializationParametersBuilder SetParent(string hierarchyId, ICoreDataObject parentCoreDataObject)
        {
            if (this._parents == null)
            {
                this._parents = new DataObjectInitialParents();
            }

            this._parents.SetParent(hierarchyId, parentCoreDataObject);
            return this;
        }

        public DataObjectInitializationParametersBuilder SetStreamProvider(IStreamProvider streamProvider)
        {
            this._streamProvider = streamProvider;
            return this;
        }

        public DataObjectInitializationParametersBuilder SetCustomParameter<TParameter>(TParameter parameter)
            where TParameter : class
        {
            if (this._customParameters == null)
            {
                this._customParameters = new Dictionary<Type, object>();
            }

            // A second call with the same type argument replaces the earlier value.
            this._customParameters[typeof(TParameter)] = parameter;
            return this;
        }

        /// <summary>
        /// Build passes the builder's own collections, not copies, so changing the builder
        /// afterwards also changes parameters already built.
        /// </summary>
        public IDataObjectInitializationParameters Build()
        {
            // Only the ancestor collection gets a default; every other unset value reaches the
            // built parameters as null.
            return new DataObjectInitializationParameters(this._customParameters)
            {
                AncestorDataObjects = this._ancestorDataObjects ?? new EmptyAncestorCoreDataObjectCollection(),
                LinkDefinitionFromDirectAncestor = this._linkDefinitionFromDirectAncestor,
                XrmType = this._xrmType,
                OptionalFields = this._optionalFields,
                PermissionsEntries = this._permissionsEntries,
                ForeignAccessPermissionLevel = this._foreignAccessPermissionLevelType,
                Links = this._links,
                Parents = this._parents,
                StreamProvider = this._streamProvider
            };
        }

        /// <summary>
        /// Private, so only this builder creates instances, which lets CopyValues recognize them by
        /// a type check and read their keyed custom parameters.
        /// </summary>
        private class DataObjectInitializationParameters : IDataObjectInitializationParameters
        {
            /// <summary>
            /// The dictionary the builder held when Build ran, or null if no custom parameter was
            /// set.
            /// </summary>
            private readonly IDictionary<Type, object> _customParameters;
            public IAncestorCoreDataObjectCollection AncestorDataObjects { get; internal set; }

            public ICoreLinkDefinition LinkDefinitionFromDirectAncestor { get; internal set; }
            public string XrmType { get; internal set; }

            /// <summary>
            /// Assigned the builder's Dictionary, which callers see only through the read-only
            /// interface.
            /// </summary>
            public IReadOnlyDictionary<FieldName, object> OptionalFields { get; internal set; }

            public IReadOnlyCollection<IDataObjectInitialPermissionEntry> PermissionsEntries { get; internal set; }

            public CoreForeignAccessPermissionLevelType? ForeignAccessPermissionLevel { get; internal set; }

            public IReadOnlyCollection<IDataObjectInitialLink> Links { get; internal set; }

            public IDataObjectInitialParents Parents { get; internal set; }

            public IStreamProvider StreamProvider { get; internal set; }

            /// <summary>
            /// Yields only the stored values, so the type keys are lost; with no dictionary it
            /// yields an empty sequence instead of null.
            /// </summary>
            public IEnumerable<object> CustomParameters => this._customParameters?.Values ?? Enumerable.Empty<object>();

            /// <summary>
            /// Exposes the keys so CopyValues can keep each parameter under the type it was stored
            /// with.
            /// </summary>
            internal IDictionary<Type, object> CustomParameterEntries => this._customParameters;

            public DataObjectInitializationParameters(IDictionary<Type, object> customParameters)
            {
                this._customParameters = customParameters;
            }

            public bool TryGetCustomParameter<TParameter>(out TParameter parameter)
                where TParameter : class
            {
                // Reset first so a miss leaves the out value null and the method returns false.
                parameter = default(TParameter);

                object obj;
                if (this._customParameters != null && this._customParameters.TryGetValue(typeof(TParameter), out obj))
                {
                    // The cast yields null when the stored value is not a TParameter, and the
                    // method then reports that nothing was found.
                    parameter = obj as TParameter;
                }

                // A null stored through SetCustomParameter also ends up here as null, so it
                // reports false just like a missing key.
                return parameter != null;
            }
        }
    }
}
