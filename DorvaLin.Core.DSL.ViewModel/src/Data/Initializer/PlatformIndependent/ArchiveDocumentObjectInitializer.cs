/*
 * Marks a new document as an archive document and stamps its document date with the current time
 * from the date-time provider.
 */
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent
{
    public sealed class ArchiveDocumentObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IFeatureSet _featureSet;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;

        public ArchiveDocumentObjectInitializer(IFeatureSet featureSet, IDateTimeInfoProvider dateTimeInfoProvider)
        {
            _featureSet = featureSet;
            _dateTimeInfoProvider = dateTimeInfoProvider;
        }

        /// <summary>
        /// When deferred document uploading is available, the type is written through
        /// SetReadonlyField on the wrapped SavingDataObject. The as-cast means a wrapped object of
        /// any other type leaves the type unset instead of throwing. Otherwise the type is set
        /// through the normal field indexer.
        /// </summary>
        protected override void SetDefaultValuesFor(ICoreDataObject coreDataObject, ICoreDataObject parentDataObject)
        {
            // see SFM-906
            if (_featureSet.DeferredDocumentUploading.IsAvailable)
            {
                (coreDataObject.WrappedDataObject as SavingDataObject)
                    ?.SetReadonlyField(FieldNames.Document.Type, "ARCHIVE");
            }
            else
            {
                coreDataObject[FieldNames.Document.Type].SetValue("ARCHIVE");
            }
            coreDataObject[(FieldName)"DOCDATE"].SetValue(_dateTimeInfoProvider.Now);
        }
    }
}
