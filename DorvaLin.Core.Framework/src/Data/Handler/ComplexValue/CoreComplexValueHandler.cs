/*
 * Builds typed views (array, suggested, text, backend and user values) over the fields of one data
 * object and caches them, so repeated requests return the same instance. Each view is stored under
 * its field name and the requested view type. When an editable copy is saved, the handler passes
 * the before-save and after-save events to each cached view that listens for data object events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.Permission.Role;
using DorvaLin.Core.Framework.Data.Text;
using DorvaLin.Core.Framework.Data.ValueType;
using VelreRa.Collection;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.Users;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.ComplexValue
{
    internal class CoreComplexValueHandler : CoreDataHandlerBase, ICoreComplexValueHandler
    {
        private readonly ITextValueAccessorFactory _textValueAccessorFactory;
        private readonly ICorePermissionOwnerRepository _corePermissionOwnerRepository;
        private readonly ICorePermissionRoleRepository _corePermissionRoleRepository;
        private readonly IBackendUserFieldHandler _backendUserFieldHandler;

        /// <summary>
        /// The same field can have several entries, one per requested view type. A null that
        /// GetSuggestedValue or GetTextValue returns before reaching the cache is never stored, so
        /// that check runs again on each request.
        /// </summary>
        private readonly TwoLevelKeyDictionary<FieldName, Type, IComplexValue> _complexValueCache =
            new TwoLevelKeyDictionary<FieldName, Type, IComplexValue>();

        public CoreComplexValueHandler(
            ICoreDataObject coreDataObject,
            ITextValueAccessorFactory textValueAccessorFactory,
            ICorePermissionOwnerRepository corePermissionOwnerRepository,
            ICorePermissionRoleRepository corePermissionRoleRepository,
            IBackendUserFieldHandler backendUserFieldHandler
            )
            : base(
                coreDataObject
                )
        {
            _textValueAccessorFactory = textValueAccessorFactory;
            _corePermissionOwnerRepository = corePermissionOwnerRepository;
            _corePermissionRoleRepository = corePermissionRoleRepository;
            _backendUserFieldHandler = backendUserFieldHandler;
        }

        /// <summary>
        /// Returns true whenever TComplexValue matches a supported type, even if the value is null.
        /// For example, asking for ITextValue on a numeric field gives true with a null value. It
        /// returns false only for an unsupported type. The array check must stay first so that
        /// array fields get array views.
        /// </summary>
        public bool TryCreateComplexValue<TComplexValue>(IFieldHandlerField field, out IComplexValue complexValue)
        {
            // Taken only when TComplexValue is assignable to IArrayValue, so other view requests
            // on an array field go on to the later checks.
            if (field.Definition?.IsArray == true && TypeAssignabilityChecker
                    .GetTypeAssignability(typeof (IArrayValue), typeof (TComplexValue))
                    != TypeAssignability.NotAssignable)
            {
                // The cache key is TComplexValue itself, not IArrayValue, so each distinct array
                // view type requested for a field gets its own instance.
                complexValue = CreateArrayValue<TComplexValue>(field);
                return true;
            }
            if (typeof (TComplexValue) == typeof (ISuggestedValue))
            {
                // The suggested, text and user views read the field from the handler's own data
                // object, while the array and backend views take the passed handler field.
                complexValue = GetSuggestedValue(CoreDataObject[field.Name]);
                return true;
            }
            if (typeof (TComplexValue) == typeof (ITextValue))
            {
                complexValue = GetTextValue(CoreDataObject[field.Name]);
                return true;
            }
            if (typeof(TComplexValue) == typeof(IBackendValue))
            {
                complexValue = GetBackendValue(field);
                return true;
            }
            if (typeof(TComplexValue) == typeof(IUserValue))
            {
                complexValue = GetUserValue(CoreDataObject[field.Name]);
                return true;
            }
            complexValue = null;
            return false;
        }

        private IComplexValue CreateArrayValue<TComplexValue>(IFieldHandlerField field)
        {
            // ReSharper disable once HeapView.CanAvoidClosure
            return GetOrCreateComplexValue<TComplexValue>(
                field.Name,
                () => (IComplexValue) ArrayValue.Create<TComplexValue>(field));
        }

        private IComplexValue GetSuggestedValue(ICoreField coreField)
        {
            // A field without suggestions gives null. The handler then checks again on the next
            // request instead of caching the null.
            if (!coreField.HasSuggestions)
            {
                return null;
            }
            // ReSharper disable once HeapView.CanAvoidClosure
            return GetOrCreateComplexValue<ISuggestedValue>(
                coreField.FieldName,
                () => SuggestedValue.Create(coreField, null));
        }

        private IComplexValue GetTextValue(ICoreField coreField)
        {
            // A null Definition makes both comparisons true, so such a field gets a null text
            // value.
            if (coreField.Definition?.FieldType != FieldType.String &&
                coreField.Definition?.FieldType != FieldType.Text)
            {
                return null;
            }
            // ReSharper disable once HeapView.CanAvoidClosure
            return GetOrCreateComplexValue<ITextValue>(coreField.FieldName, () => _textValueAccessorFactory.Create(coreField));
        }

        private IComplexValue GetBackendValue(IFieldHandlerField field)
        {
            return GetOrCreateComplexValue<IBackendValue>(field.Name, () => BackendValue.Create(field));
        }

        private IComplexValue GetUserValue(ICoreField coreField)
        {
            return GetOrCreateComplexValue<IUserValue>(coreField.FieldName,
                () => UserValue.Create(_corePermissionOwnerRepository, _corePermissionRoleRepository, _backendUserFieldHandler, coreField));
        }

        /// <summary>
        /// The factory runs only on a cache miss. Whatever it returns, including null, is stored
        /// and reused for that field name and type pair.
        /// </summary>
        private IComplexValue GetOrCreateComplexValue<TComplexValue>(FieldName fieldName, Func<IComplexValue> complexValueFactory)
        {
            IComplexValue value;
            if (!_complexValueCache.TryGetValue(fieldName, typeof(TComplexValue), out value))
            {
                value = complexValueFactory.Invoke();
                _complexValueCache.Set(fieldName, typeof (TComplexValue), value);
            }
            return value;
        }

        /// <summary>
        /// Only views created so far receive save events. The cache is enumerated afresh on each
        /// save, so views added later are included.
        /// </summary>
        private IEnumerable<IComplexValueWithDataObjectEvents> EventListeningComplexValues
            => _complexValueCache.Select(item => item.Item3).OfType<IComplexValueWithDataObjectEvents>();

        /// <summary>
        /// The base handler runs first, then each listening view in turn, each awaited before the
        /// next. A failure in one view stops the remaining views from being notified.
        /// </summary>
        protected override async Task OnBeforeSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            await base.OnBeforeSaveEditableCopyAsync(editingCoreDataObject);
            foreach (var complexValue in EventListeningComplexValues)
            {
                await complexValue.OnBeforeSaveEditableCopyAsync(editingCoreDataObject);
            }
        }

        protected override async Task OnAfterSaveEditableCopyAsync(ICoreDataObject editingCoreDataObject)
        {
            // The after-save event runs in the same order as before-save: the base handler first,
            // then each listening view awaited in sequence.
            await base.OnAfterSaveEditableCopyAsync(editingCoreDataObject);
            foreach (var complexValue in EventListeningComplexValues)
            {
                await complexValue.OnAfterSaveEditableCopyAsync(editingCoreDataObject);
            }
        }
    }
}
