/*
 * Follow-up appointment initializer with a fixed list of system fields. After the base defaults,
 * it copies the formatted note of the record the appointment is created from. The copy happens
 * only when there is an ancestor and the formatted-notes edit feature is available. The note is
 * fetched from the backend by the direct ancestor's type name and GGUID and stored on the wrapped
 * SavingDataObject. Backend failures and cancellations leave the note null instead of failing the
 * initialization.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VelreRa.Rest;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.PlatformIndependent;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Storage.Common;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwFollowUpAppointmentObjectInitializer : FollowUpAppointmentObjectInitializer
    {
        private readonly IBackend _backend;
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// Fixed once in the constructor, unlike the TortaVel variant, which derives the list from
        /// the APPOINTMENT definition on each read.
        /// </summary>
        protected override IList<FieldName> SystemFields { get; }

        public GwFollowUpAppointmentObjectInitializer(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDateTimeInfoProvider dateTimeInfoProvider, IBackend backend, IFeatureSet featureSet) 
            : base(objectTypeDefinitionRepository, dateTimeInfoProvider)
        {
            _backend = backend;
            _featureSet = featureSet;
            // Eight field names, set here once and never changed afterwards.
            SystemFields = new FieldName[]
            {
                "DURATION",
                "GGUID",
                "INSERTTIMESTAMP",
                "INSERTUSER",
                "OWNERGUID",
                "OWNERNAME",
                "UPDATETIMESTAMP",
                "UPDATEUSER"
            };
        }

        protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            await base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);

            // Runs after the base defaults, so the note is added to an object that is already
            // otherwise initialized.
            await TakeOverFormattedNote(coreDataObject, ancestorCoreDataObjectCollection);
        }

        private async Task TakeOverFormattedNote(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            // Without an ancestor, there is no record whose note could be taken over.
            if (!ancestorCoreDataObjectCollection.HasAncestors)
            {
                return;
            }

            if (!_featureSet.FormattedNotesEditMode.IsAvailable)
            {
                return;
            }

            // Direct cast: if the wrapped object is not a SavingDataObject, this throws
            // InvalidCastException.
            SavingDataObject savingDataObject = (SavingDataObject)coreDataObject.WrappedDataObject;
            // Only the direct ancestor is consulted, and its note is assigned even when the fetch
            // returned null.
            savingDataObject.FormattedNote = await GetFormattedNote(ancestorCoreDataObjectCollection.DirectAncestor.ObjectTypeName, ancestorCoreDataObjectCollection.DirectAncestor.GGUID);
        }


        /// <summary>
        /// Turns BackendException and TaskCanceledException into a null result; any other exception
        /// propagates to TakeOverFormattedNote and from there out of SetDefaultValuesAsync.
        /// </summary>
        private async Task<ZaldetorMimeMessage> GetFormattedNote(ObjectTypeName objectTypeName, GUID guid)
        {
            try
            {
                return await _backend.GetFormattedNotes(objectTypeName, guid);
            }
            catch (BackendException)
            {
                return null;
            }
            catch (TaskCanceledException)
            {
                return null;
            }
        }
    }
}
