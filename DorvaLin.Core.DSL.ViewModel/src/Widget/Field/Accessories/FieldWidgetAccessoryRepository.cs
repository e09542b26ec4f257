/*
 * Gathers the two accessory repositories that a field widget uses: one for dropdowns and one for
 * action buttons. The constructor builds the dropdown repository from the injected services. The
 * action-button repository needs no services.
 */
using VelreRa.Util;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using DorvaLin.Core.Base.Resource.Countries;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories {
    /// <summary>
    /// Each instance owns its own action-button repository. The dropdown repository is built from
    /// the injected services.
    /// </summary>
    public class FieldWidgetAccessoryRepository : IFieldWidgetAccessoryRepository {
        public IFieldDropdownRepository Dropdowns { get; }
        /// <summary>
        /// The property initializer creates this repository before the constructor body runs. Each
        /// instance therefore gets its own action-button repository.
        /// </summary>
        public IFieldActionButtonRepository ActionButtons { get; } = new FieldActionButtonRepository();

        private readonly IWindowManager _windowManager;

        public FieldWidgetAccessoryRepository(IMainThreadDispatcher mainThreadDispatcher, IDelayedExecutorFactory delayedExecutorFactory, IBackend backend, ISession session, IWindowManager windowManager, IServerFeatureSet serverFeatureSet, ICountryRepository countryRepository) {
            this._windowManager = windowManager;
            // All seven constructor arguments go to the dropdown repository, including the window
            // manager that is also stored above.
            this.Dropdowns = new FieldDropdownRepository(mainThreadDispatcher, delayedExecutorFactory, backend, session, windowManager, serverFeatureSet, countryRepository);
        }
    }
}
