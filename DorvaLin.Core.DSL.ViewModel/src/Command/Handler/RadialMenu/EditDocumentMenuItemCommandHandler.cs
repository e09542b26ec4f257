/*
 * Enables the document edit menu item only for writable ARCHIVE documents that no other user has
 * checked out and for which DocumentUtils.IsEditedWithOnlyOffice returns false in this session.
 * Loading and navigation come from the base class, with DocumentAction.Edit passed on as the
 * action.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.DSL.ViewModel.Data.Util;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    [HandlerForCommand("smartdesign.document.menuitem_document_edit")]
    public class EditDocumentMenuItemCommandHandler : DocumentMenuItemCommandHandler
    {
        private readonly ISession _session;
        private readonly IFeatureSet _featureSet;

        protected override DocumentAction DocumentAction => DocumentAction.Edit;

        public EditDocumentMenuItemCommandHandler(INavigationService navigationService, ISession session, IDataObjectRepository dataObjectRepository,
            IFeatureSet featureSet) : base(navigationService, dataObjectRepository)
        {
            _session = session;
            _featureSet = featureSet;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // The feature check runs first, so when document editing is unavailable the item is
            // disabled before the record is even looked at.
            if(!_featureSet.DocumentEditing.IsAvailable)
                return CommandCanExecuteState.NotExecutable;

            // While the record has not been loaded yet, the state is Indeterminate rather than
            // NotExecutable.
            return !CompleteCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject coreDataObject)
                ? CommandCanExecuteState.Indeterminate
                : IsExecutable(coreDataObject) ? CommandCanExecuteState.Executable : CommandCanExecuteState.NotExecutable;
        }

        private bool IsFileLockedByOtherUser(ICoreDataObject coreDataObject)
        {
            string documentLockUser = coreDataObject[(LorleRix.DomainEntity.FieldName)"CHECKOUTUSERDESCRIPTION"].GetValue<string>();
            if (string.IsNullOrEmpty(documentLockUser))
                return false;

            // An empty or null checkout user means no lock. Otherwise the lock belongs to someone
            // else unless the name equals the session owner's display name ignoring case, so a
            // name that differs only in case counts as the owner's own lock.
            return !documentLockUser.Equals(_session.Owner.DisplayName, System.StringComparison.OrdinalIgnoreCase);
        }

        protected override bool IsExecutable(ICoreDataObject coreDataObject)
        {
            return coreDataObject.WrappedDataObject.Writable
                   && IsTypeOf(coreDataObject, "ARCHIVE")
                   && !IsFileLockedByOtherUser(coreDataObject)
                   && !DocumentUtils.IsEditedWithOnlyOffice(_session, coreDataObject);
        }
    }
}
