/*
 * Exposes the integer ForeignEditPermission of any data object as a string-valued virtual field
 * with a single-choice list of possible values. The base class converts between the field's string
 * and the stored int, and builds the choice list in ExtendFieldDefinition. The two
 * backend-specific subclasses differ only in how FilterAccessRights narrows the repository's
 * enabled permissions.
 */
using DorvaLin.Core.DSL.ViewModel.Data.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public abstract class ForeignEditPermissionFieldHandlerBase
        : DelegatingFieldHandler<string, int>
    {
        private readonly IAccessRightRepository _accessRightRepository;

        protected ForeignEditPermissionFieldHandlerBase(IAccessRightRepository accessRightRepository)
        {
            _accessRightRepository = accessRightRepository;
        }

        public override ObjectTypeName ObjectTypeName => FieldHandlerConstants.AllObjectTypeNames;
        public override FieldType FieldType => FieldType.String;
        public override CustomFieldType CustomFieldType => CustomFieldType.EnumerationCbo;
        public override FieldName DelegatedFieldName => (FieldName) "FOREIGNEDITPERMISSION";

        /// <summary>
        /// Each possible value's key is the permission's integer written as a string, and its label
        /// is the access right's caption. This is the same text form GetValue produces, so a listed
        /// current value matches its entry.
        /// </summary>
        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition,
            ObjectTypeDefinition objectTypeDefinition)
        {
            IEnumerable<IPossibleValue> possibleValues;
            // With ExchangeIsActive the list is fixed to Read and Private, ignoring both the
            // repository and FilterAccessRights.
            if (objectTypeDefinition.ExchangeIsActive)
            {
                var readAccessRight = AccessRight.Read;
                var privateAccessRight = AccessRight.Private;

                possibleValues = new IPossibleValue[]
                {
                    new PossibleValue(((int) readAccessRight.ForeignEditPermission).ToString(), readAccessRight.Caption),
                    new PossibleValue(((int) privateAccessRight.ForeignEditPermission).ToString(), privateAccessRight.Caption)
                };
            }
            else
            {
                possibleValues = FilterAccessRights(_accessRightRepository.EnabledForeignEditPermissions)
                    .Select(accessRight => new PossibleValue(((int) accessRight.ForeignEditPermission).ToString(),
                        accessRight.Caption));
            }

            fieldDefinition.PossibleValues = new PossibleValues(possibleValues);
            fieldDefinition.PossibleValueCardinality = PossibleValueCardinality.One;
        }

        protected virtual IEnumerable<AccessRight> FilterAccessRights(IEnumerable<AccessRight> accessRights)
        {
            return accessRights;
        }

        /// <summary>
        /// Writes the stored int with ToString, so a stored 2 reads as "2", the same text used as a
        /// possible-value key.
        /// </summary>
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return GetDelegatedFieldValue(dataObject).ToString();
        }

        /// <summary>
        /// Text that is not an integer, such as an empty string or "abc", is ignored and leaves the
        /// stored permission unchanged; "2" stores 2.
        /// </summary>
        protected override void SetValue(IDataObject dataObject, IDependentFields dependentFields, string value)
        {
            if (int.TryParse(value, out int intValue))
                SetDelegatedFieldValue(dataObject, intValue);
        }

        protected override int GetDelegatedFieldValue(IDataObject dataObject)
        {
            return dataObject.ForeignEditPermission;
        }

        protected override void SetDelegatedFieldValue(IDataObject dataObject, int value)
        {
            dataObject.ForeignEditPermission = value;
        }
    }

    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Gw)]
    public class ForeignEditPermissionFieldHandlerGw : ForeignEditPermissionFieldHandlerBase
    {
        public ForeignEditPermissionFieldHandlerGw(IAccessRightRepository accessRightRepository)
            : base(accessRightRepository)
        { }
    }

    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class ForeignEditPermissionFieldHandlerOpen : ForeignEditPermissionFieldHandlerBase
    {
        public ForeignEditPermissionFieldHandlerOpen(IAccessRightRepository accessRightRepository)
            : base(accessRightRepository)
        { }

        /// <summary>
        /// Narrows the enabled permissions to Private and FullAccess, in the repository's order. A
        /// permission that is not enabled in the repository is not added, even if it is one of
        /// these two.
        /// </summary>
        protected override IEnumerable<AccessRight> FilterAccessRights(IEnumerable<AccessRight> accessRights)
        {
            return accessRights.Where(accessRight => accessRight.Equals(AccessRight.Private) || accessRight.Equals(AccessRight.FullAccess));
        }
    }
}
