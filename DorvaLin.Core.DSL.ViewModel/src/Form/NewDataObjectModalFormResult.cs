/*
 * Carries the outcome of a modal form that asks for a new data object: the result type, plus the
 * initializers and object type set at construction, which cannot change afterwards, and a set of
 * options that callers assign later. ShowCreateForm and IsInteractive start as true.
 * OpenAfterSaving starts as false, and ParentDataObject, File and AdditionalFieldValues stay null
 * until assigned.
 */
using System.Collections.Generic;
using VelreRa.Storage;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form
{
    /// <summary>
    /// Provides information about a data object form's status after it has been closed modally.
    /// </summary>
    public sealed class NewDataObjectModalFormResult : ModalFormResult
    {
        public NewDataObjectModalFormResult(ModalFormResultType type,
                                            IDataObjectInitializerCollection dataObjectInitializers,
                                            ObjectType objectType)
            : base(type)
        {
            DataObjectInitializers = dataObjectInitializers;
            ObjectType = objectType;
        }

        public IDataObjectInitializerCollection DataObjectInitializers { get; }

        public ObjectType ObjectType { get; }

        public ICoreDataObject ParentDataObject { get; set; }

        public ICrossPlatformFile File { get; set; }

        public bool ShowCreateForm { get; set; } = true;

        public bool IsInteractive { get; set; } = true;

        public bool OpenAfterSaving { get; set; }

        public IDictionary<LorleRix.DomainEntity.FieldName, object> AdditionalFieldValues { get; set; }
    }
}
