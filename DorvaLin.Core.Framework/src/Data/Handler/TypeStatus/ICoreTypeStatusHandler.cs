using System;
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Handler.TypeStatus {
    /// <summary>
    /// Type and status of the record with their allowed values.
    /// </summary>
    public interface ICoreTypeStatusHandler : ICoreDataHandler {
        bool Available { get; }

        // If the type/status is set to something not contained in the collections returned by Types or Statuses
        // the getter/setter will return null. So to properly clear the value, it _must_ be set to null.
        string Type { get; set; }
        /// <summary>
        /// The type in the database's own language, next to the displayed Type.
        /// </summary>
        string DatabaseLanguageType { get; set; }
        IEnumerable<string> Types { get; }

        // If the type/status is set to something not contained in the collections returned by Types or Statuses
        // the getter/setter will return null. So to properly clear the value, it _must_ be set to null.
        string Status { get; set; }

        event EventHandler TypeStatusChanged;

        /// <summary>
        /// True when the field becomes mandatory for some type or status.
        /// </summary>
        bool IsTypeStatusDependentMandatoryField( FieldName field );
        /// <summary>
        /// True only for the type and status set at the moment.
        /// </summary>
        bool IsMandatoryFieldForCurrentTypeStatus( FieldName field );
    }
}
