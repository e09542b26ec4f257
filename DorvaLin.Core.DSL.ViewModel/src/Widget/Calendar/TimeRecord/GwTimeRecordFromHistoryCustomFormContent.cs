/*
 * Builds the content of a dialog that lists earlier time records from which a new one can be
 * started. The constructor only stores the services that Configure later hands to the history
 * context item. The form host passes the created form to OnFormCreated, which keeps it so that the
 * cancel button's Close can dismiss it; Close does nothing if that call has not happened yet.
 */
using VelreRa.Extensions;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord
{
    /// <summary>
    ///     Custom form content: new time record from history, shown in a dialog
    /// </summary>
    public sealed class GwTimeRecordFromHistoryCustomFormContent : ICustomFormContent
    {
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ISession _session;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Null until OnFormCreated runs; it is read only by Close.
        /// </summary>
        private ICustomForm _customForm;

        public GwTimeRecordFromHistoryCustomFormContent(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, ISession session,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _session = session;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        /// <summary>
        /// Sets the title, a right-aligned cancel button bound to Close, and the history mass data
        /// as the primary context item. The embedded list fed from that data is created in the root
        /// widget delegate, so it is built only when that delegate is invoked.
        /// </summary>
        public void Configure(ICustomFormConfigurator configurator)
        {
            // The "historyMD" key must be the same in the context item and the list data source,
            // or the list finds no data. Picking an entry runs "dorvalin.internal.Apply", and at
            // most 50 earlier records are listed.
            configurator
                .WithTitle(Strings.TimeRecordingCalendarNewTimeRecordFromHistoryDialogTitle)
                .WithToolbarButton(Alignment.RIGHT, new SimpleCommand(Close), Strings.DialogCancel)
                .WithPrimaryContextItem("historyMD",
                    new GwTimeRecordHistoryMassDataContextItem(_backend, _coreDataObjectFactory, _session, _objectTypeDefinitionRepository))
                .WithRootWidget(() => configurator.AddWidget(new EmbeddedListDefinition
                {
                    DataSource = new MassDataContextItemProperty("historyMD"),
                    EntryAction = new CommandProperty("dorvalin.internal.Apply"),
                    MaxItemsShown = 50
                }))
                ;
        }

        private void Close()
        {
            // The dismiss task is not awaited; it is handed to Forget so the synchronous command
            // callback can return at once.
            _customForm?.DismissAsync().Forget();
        }

        public void OnFormCreated(ICustomForm customForm)
        {
            _customForm = customForm;
        }

        public void OnFormUnloading()
        {
            // Nothing to do
        }
    }
}
