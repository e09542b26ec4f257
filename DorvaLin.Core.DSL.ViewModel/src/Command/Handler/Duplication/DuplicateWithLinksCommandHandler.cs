/*
 * Duplication command handler that also copies linked records; it only fixes DuplicateLinks to
 * true and hands every dependency unchanged to the base class, which does all checking,
 * duplicating and navigation.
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
    /// <summary>
    /// Two command identifiers map to this same handler, so both trigger identical behaviour.
    /// </summary>
    [HandlerForCommand("smartdesign.base.duplicate_with_links")]
    [HandlerForCommand("smartdesign.base.menuitem_duplicate_with_links")]
    public class DuplicateWithLinksCommandHandler : DuplicateCommandHandlerBase
    {
        /// <summary>
        /// True makes DuplicateAsync copy linked records and selects the with-links sentence in the
        /// info message.
        /// </summary>
        protected override bool DuplicateLinks => true;

        public DuplicateWithLinksCommandHandler(
            INavigationService navigationService,
            IContextItemFactory contextItemFactory,
            IFeatureSet featureSet,
            IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            INavigationHelper navigationHelper)
            : base(navigationService, contextItemFactory, featureSet, deviceInfoProvider, windowManager,
                dataObjectRepository, navigationHelper)
        {
        }
    }
}
