/*
 * Secondary saving handler that writes an object's formatted note through a separate backend call.
 * It applies to every object but saves only when the formatted note is flagged dirty, and
 * ClearDirty resets that flag. It declares that it needs no up-to-date ETag and that the ETag
 * changes once it has saved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface;
using JetBrains.Annotations;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver.Handler;

namespace DorvaLin.Core.DSL.ViewModel.Data.Saver.Handler.Secondary
{
    public class SaveFormattedNotesHandler : DataObjectSavingHandlerBase, IDataObjectSecondarySavingHandler
    {
        private readonly IBackend _backend;

        public bool RequiresUpToDateEtag => false;
        public bool EtagChangesAfterSaving => true;

        public SaveFormattedNotesHandler([NotNull] IBackend backend)
        {
            _backend = backend;
        }

        public override bool CanHandle(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            return true;
        }

        public bool IsDirty(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            return savingDataObject.FormattedNoteIsDirty;
        }

        public void ClearDirty(ICoreDataObject coreDataObject, SavingDataObject savingDataObject)
        {
            savingDataObject.FormattedNoteIsDirty = false;
        }

        public async Task SaveAsync(ICoreDataObject coreDataObject, SavingDataObject savingDataObject, CancellationToken? cancellationToken)
        {
            // Object type name, GGUID and note text all come from the saving object, not the core
            // object, and the cancellation token is passed through.
            await _backend.SaveFormattedNotes(savingDataObject.ObjectTypeName, savingDataObject.GGUID, savingDataObject.FormattedNote, cancellationToken);
        }
    }
}
