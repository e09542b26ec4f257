/*
 * Reads the record's stored foreign edit permission as an integer, maps it to one of the foreign
 * access levels fetched at construction, and writes a chosen level back as that level's integer.
 * Changes reach listeners only through the wrapped data object: its ForeignEditPermissionChanged
 * event becomes this handler's Changed, which the nested suggestion provider relays again. The
 * nested field handler and suggestion provider expose the same level logic for the
 * FOREIGNEDITPERMISSION field, both limited to the available levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess
{
    /// <summary>
    /// Presents the record's stored FOREIGNEDITPERMISSION value as one of the foreign access
    /// levels offered for its object type, and writes a chosen level back to the record.
    /// </summary>
    internal class CoreForeignAccessPermissionHandler : ICoreForeignAccessPermissionHandler
    {
        private readonly ICorePermissionLevelRepository _corePermissionLevelRepository;
        private readonly ICoreDataObject _coreDataObject;
        /// <summary>
        /// Fetched once in the constructor and reused for every lookup.
        /// </summary>
        private readonly IReadOnlyCollection<ICoreForeignAccessPermissionLevel> _levels;

        public CoreForeignAccessPermissionHandler(
            ICorePermissionLevelRepository corePermissionLevelRepository,
            ICoreDataObject coreDataObject,
            bool isExchangeSyncRecord)
        {
            _corePermissionLevelRepository = corePermissionLevelRepository;
            _coreDataObject = coreDataObject;

            // Exchange-synced records are offered their own set of levels.
            _levels = _corePermissionLevelRepository.GetForeignAccessPermissionLevels(_coreDataObject.ObjectType, isExchangeSyncRecord);

            // Without a wrapped data object there is nothing to subscribe to, so Changed never
            // fires and Level reads as null.
            if (_coreDataObject.WrappedDataObject != null)
            {
                _coreDataObject.WrappedDataObject.ForeignEditPermissionChanged += OnWrappedForeignEditPermissionChanged;
            }
        }

        public ICoreForeignAccessPermissionLevel Level
        {
            get => GetLevel();
            set => SetLevel(value);
        }

        private ICoreForeignAccessPermissionLevel GetLevel()
        {
            var wrappedDataObject = _coreDataObject.WrappedDataObject;
            if (wrappedDataObject == null)
            {
                return null;
            }

            // The cast accepts any stored integer, including one with no named
            // ForeignEditPermission value, which is why the lookup below needs a fallback.
            var backendLevel = (ForeignEditPermission)wrappedDataObject.ForeignEditPermission;

            // A stored value matching no configured level still gets a placeholder level, so it
            // is shown and not lost.
            return _levels.FirstOrDefault(level => level.BackendLevel == backendLevel)
                   ?? _corePermissionLevelRepository.CreateUnknownForeignAccessPermissionLevel(backendLevel);
        }

        private void SetLevel(ICoreForeignAccessPermissionLevel level)
        {
            var wrappedDataObject = _coreDataObject.WrappedDataObject;
            // A null level or a level without a backend value is ignored, leaving the stored value
            // as it was.
            if (wrappedDataObject == null || level?.BackendLevel == null)
            {
                return;
            }

            // The wrapped object raises ForeignEditPermissionChanged, which raises Changed.
            wrappedDataObject.ForeignEditPermission = (int)level.BackendLevel.Value;
        }

        public IEnumerable<ICoreForeignAccessPermissionLevel> AvailableLevels => GetAvailableLevels();

        private IEnumerable<ICoreForeignAccessPermissionLevel> GetAvailableLevels()
        {
            // Hidden levels are offered only while the record already uses them.
            var currentLevel = Level;

            // The unknown placeholder from GetLevel is not in _levels, so it never appears here;
            // currentLevel is read when the property is read, while the filter runs on
            // enumeration.
            return _levels.Where(level => !level.Hidden || level.Equals(currentLevel));
        }

        public bool TryGetLevel(CoreForeignAccessPermissionLevelType levelType, out ICoreForeignAccessPermissionLevel level)
        {
            // Searches all configured levels, hidden ones included, unlike AvailableLevels; the
            // first level of the given type wins.
            level = _levels.FirstOrDefault(availableLevel => availableLevel.Type == levelType);

            return level != null;
        }

        public event CoreForeignAccessPermissionsChangedEventHandler Changed;

        private void OnWrappedForeignEditPermissionChanged(object sender, DataObjectParameterChangedEventArgs eventArgs)
        {
            // The record, not this handler, is passed as the sender.
            Changed?.Invoke(_coreDataObject, new CoreForeignAccessPermissionsChangedEventArgs());
        }

        IFieldHandler ICoreForeignAccessPermissionHandler.CreateForeignEditPermissionFieldHandler()
        {
            return new ForeignEditPermissionFieldHandler(this);
        }

        ISuggestionProvider ICoreForeignAccessPermissionHandler.CreateForeignEditPermissionSuggestionProvider()
        {
            return new ForeignEditPermissionSuggestionProvider(this);
        }

        /// <summary>
        /// The FOREIGNEDITPERMISSION field of this record: its value is the backend value of the
        /// current level, and setting it picks the matching available level.
        /// </summary>
        private class ForeignEditPermissionFieldHandler : DatabaseReplacingFieldHandler<int>
        {
            private readonly CoreForeignAccessPermissionHandler _handler;

            public ForeignEditPermissionFieldHandler(CoreForeignAccessPermissionHandler handler)
            {
                _handler = handler;
            }

            public override ObjectTypeName ObjectTypeName => _handler._coreDataObject.ObjectTypeName;

            public override FieldName FieldName => FieldNames.ForeignEditPermission;

            public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

            protected override int GetValue(IFieldHandlerField field)
            {
                // Falls back to the stored value when Level is null or carries no backend value,
                // e.g. when there is no wrapped data object.
                var backendLevel = _handler.Level?.BackendLevel;

                return backendLevel.HasValue ? (int)backendLevel.Value : GetDatabaseValue(field);
            }

            protected override void SetValue(IFieldHandlerField field, int value)
            {
                // Only a level among the available ones can be set.
                var level = _handler.AvailableLevels.FirstOrDefault(availableLevel => availableLevel.BackendLevel == (ForeignEditPermission)value);
                if (level == null)
                {
                    return;
                }

                // Setting Level first writes the wrapped object and raises Changed; the field's
                // database value is then stored through the base class as well.
                _handler.Level = level;
                SetDatabaseValue(field, value);
            }
        }

        /// <summary>
        /// Offers the available levels, keyed by their backend value, as a single choice.
        /// </summary>
        private class ForeignEditPermissionSuggestionProvider : SuggestionProviderBase
        {
            private readonly CoreForeignAccessPermissionHandler _handler;

            public ForeignEditPermissionSuggestionProvider(CoreForeignAccessPermissionHandler handler)
            {
                _handler = handler;
                // Relays the handler's Changed with this provider as sender, so whoever watches
                // the suggestions can rebuild them after the level changes.
                _handler.Changed += (coreDataObject, eventArgs) => Changed?.Invoke(this, EventArgs.Empty);
            }

            public override bool CustomValueAllowed => false;

            public override DependentDataReferences Dependencies => DependentDataReferences.Empty;

            public override ObjectTypeName ObjectTypeName => _handler._coreDataObject.ObjectTypeName;

            public override FieldName FieldName => FieldNames.ForeignEditPermission;

            public override event EventHandler Changed;

            public override PossibleValueCardinality GetCardinality(IDataObject dataObject,
                IFieldDefinition fieldDefinition, IDependentFields dependentFields)
            {
                return PossibleValueCardinality.One;
            }

            public override IPossibleValueCollection GetSuggestions(IDataObject dataObject,
                IFieldDefinition fieldDefinition, IDependentFields dependentFields)
            {
                // Levels without a backend value are skipped because the key is the integer that
                // SetValue above matches against; the display name is the level's own.
                return new PossibleValues(_handler.AvailableLevels
                    .Where(level => level.BackendLevel.HasValue)
                    .Select(level => (IPossibleValue)new PossibleValue((int)level.BackendLevel.Value, level.DisplayName)));
            }
        }
    }
}
