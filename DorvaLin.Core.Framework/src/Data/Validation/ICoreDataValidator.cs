/*
 * Validates a whole object or one field for the chosen validation kinds, and registers or
 * unregisters fields for dependency tracking; the event carries the affected field name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Validation.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Validation
{
    internal interface ICoreDataValidator
    {
        /// <summary>
        /// validationTypes is a flags value, so passing Script | Metadata, which equals All, asks
        /// for both kinds.
        /// </summary>
        Task<IEnumerable<ValidationIssue>> ValidateDataObjectAsync(CoreDataValidationType validationTypes);
        Task<IEnumerable<ValidationIssue>> ValidateFieldAsync(FieldName fieldName, CoreDataValidationType validationTypes);

        void RegisterToFieldValidationDependencyChanges(FieldName fieldName);
        void UnregisterFromFieldValidationDependencyChanges(FieldName fieldName);

        event EventHandler<FieldName> FieldValidationDependencyChanged;
    }
}
