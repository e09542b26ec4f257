/*
 * Handles the two duplicate command ids by reusing the shared duplication logic from its base
 * class, with link duplication turned off. The constructor only passes its services on to the
 * base.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.ViewModel.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Duplication
{
    [HandlerForCommand("smartdesign.base.duplicate")]
    [HandlerForCommand("smartdesign.base.menuitem_duplicate")]
    public class DuplicateCommandHandler : DuplicateCommandHandlerBase
    {
        /// <summary>
        /// Returning false tells the base duplication logic not to copy links along with the
        /// record.
        /// </summary>
        protected override bool DuplicateLinks => false;

        public DuplicateCommandHandler(INavigationService navigationService, IContextItemFactory contextItemFactory, IFeatureSet featureSet, IDeviceInfoProvider deviceInfoProvider, IWindowManager windowManager, IDataObjectRepository dataObjectRepository, INavigationHelper navigationHelper)
            : base(navigationService, contextItemFactory, featureSet, deviceInfoProvider, windowManager, dataObjectRepository, navigationHelper)
        {
        }
    }
}
