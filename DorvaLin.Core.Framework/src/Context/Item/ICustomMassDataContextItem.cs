using LorleRix.DomainEntity;
using System;

using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.Framework.Context.Item
{
    /// <summary>
    /// Item built in code: it supports searching and paging, and its sources and fields are
    /// supplied by the caller.
    /// </summary>
    public interface ICustomMassDataContextItem :
        IMassDataContextItemWithObjectType, IContextItemWithManualChangeDetection, IMassDataContextItemWithSearch,
        ICloneableContextItem, IMassDataContextItemWithPaging
    {
        /// <summary>
        /// Executes configuration callback after configurator has been created. This allows adding custom mass data
        /// items after the mass data context item has been created.
        /// </summary>
        /// <param name="sourceConfigurator">Configuration callback for source configurator</param>
        void SetDataSources(Action<ICustomMassDataContextItemSourceBuilder> sourceConfigurator);

        /// <summary>
        /// Overrides the definition of a field name. This is useful when building the objects purely in code and
        /// the underlying fields do not exist in an entity definition as MxAPP XML.
        /// </summary>
        /// <param name="fieldName">Name of the field under which to register the field</param>
        /// <param name="fieldType">Field type definition of the field</param>
        /// <param name="fieldHandler">Field handler with which to register value conversion of the field</param>
        void OverrideField(FieldName fieldName, DorvaLin.Core.DSL.Model.Data.FieldType fieldType,
            IFieldHandler fieldHandler);
    }
}
