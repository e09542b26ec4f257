/*
 * Ties the type field of distribution lists to the backend handler's native distribution list
 * type. On creation of an editing object, an empty type is filled with the native type, but only
 * when the handler says empty types count as default. Writability is decided from the same two
 * handler settings: the list must be native or untyped.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.Backend.Services.DistributionLists;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("GWDISTRIBUTION")]
    public class DistributionListDistributionTypeListener : CoreDataObjectListenerBase
    {
        private readonly IBackendDistributionListHandler _backendDistributionListHandler;

        public DistributionListDistributionTypeListener(IBackendDistributionListHandler backendDistributionListHandler)
        {
            _backendDistributionListHandler = backendDistributionListHandler;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            base.OnCreate(coreDataObject);

            // Non-editing objects, and handlers that do not treat an empty type as default, leave
            // the type untouched.
            if (!coreDataObject.IsEditingObject || !_backendDistributionListHandler.AssumeEmptyTypeAsDefaultType)
            {
                return;
            }

            var typeField = coreDataObject[FieldNames.EmailDistributionList.Type];

            if (string.IsNullOrEmpty(typeField.GetValue<string>()) && typeField.Right >= FieldRight.NoRight)
            {
                typeField.SetValue(_backendDistributionListHandler.NativeDistributionListType);
            }
        }

        public override bool OnWritableQueried(ICoreDataObject coreDataObject)
        {
            string objectTypeString = coreDataObject[FieldNames.EmailDistributionList.Type].DisplayValue;
            // Because && binds tighter than ||, this is "native type (case-insensitive) OR (empty
            // type AND empty counts as default)". Example: a display value of "NATIVE" matches a
            // native type of "native", while an empty value is writable only when
            // AssumeEmptyTypeAsDefaultType is true.
            return _backendDistributionListHandler.NativeDistributionListType.Equals(
                       objectTypeString, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(objectTypeString) &&
                   _backendDistributionListHandler.AssumeEmptyTypeAsDefaultType;
        }
    }
}
