/*
 * Binds the edit-record radial-menu command to EditCommandHandler's behaviour unchanged. Every
 * dependency goes straight to the base constructor, and only the command id in the attribute is
 * its own.
 */
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu
{
    /// <summary>
    /// Any change to edit behaviour belongs in EditCommandHandler, which this class inherits whole.
    /// </summary>
    [HandlerForCommand("smartdesign.base.menuitem_edit_record")]
    public class EditMenuItemCommandHandler : EditCommandHandler
    {
        public EditMenuItemCommandHandler(IRecordNavigationFactory recordNavigationFactory, INavigationService navigationService, ICoreDataObjectFactory dataObjectFactory,
            IDataObjectRepository dataObjectRepository, IWindowManager windowManager, IAvailabilitySet availabilitySet, IPopupViewModelFactory popupViewModelFactory) : base(recordNavigationFactory,
            navigationService, dataObjectFactory, dataObjectRepository, windowManager, availabilitySet, popupViewModelFactory)
        {
        }
    }
}
