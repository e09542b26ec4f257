/*
 * Sets a new memo document's TYPE field to "MEMO" and its DOCDATE to the current time taken from
 * the injected provider.
 */
using VelreRa.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    /// <summary>
    /// Represents a initializer for a data object whose DataDefinition.ObjectType is <see cref="ObjectType.Memo"/>.
    /// </summary>
    public sealed class DocumentMemoObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        public DocumentMemoObjectInitializer(IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }
        /// <summary>
        /// Writes both fields directly with SetValue instead of the CheckRightAndSetValue helper
        /// used by other initializers. Does not call the base method and ignores the parent object.
        /// </summary>
        protected override void SetDefaultValuesFor(Framework.Data.ICoreDataObject coreDataObject, Framework.Data.ICoreDataObject parentDataObject)
        {
            coreDataObject[(FieldName)"TYPE"].SetValue("MEMO");
            coreDataObject[(FieldName)"DOCDATE"].SetValue(_dateTimeInfoProvider.Now);
        }
    }
}
