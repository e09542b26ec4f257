/*
 * Shows a mass-data context item in a widget and re-raises its message as a bindable property.
 * ApplyContext must run before the rest is useful, because it picks the context item that Message,
 * the section check and the section command read. After the item is chosen, the view model
 * subscribes to the item's MessageChanged event and forwards each change to the main thread as a
 * Message property change. OnUnload removes that subscription. Selecting a section does not change
 * state here; it runs a named internal command with this view model as part of its execution
 * context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public class MassDataViewerViewModel : WidgetViewModel<IMassDataViewerDefinition>, ISearchTargetViewModel, IMassDataContextItemViewerViewModel
    {
        /// <summary>
        /// Used to raise property changes on the main thread, because MessageChanged may fire on
        /// any thread.
        /// </summary>
        protected readonly IMainThreadDispatcher MainThreadDispatcher;
        private readonly ICommandHandlerFactory _commandHandlerFactory;

        private string _caption;
        /// <summary>
        /// Returns the definition's caption until a value is set; setting null makes it fall back
        /// to the definition again.
        /// </summary>
        public string Caption
        {
            get => _caption ?? Definition.Caption;
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Stays null unless the context item offers more than one section, so views must handle a
        /// missing command.
        /// </summary>
        public ICommand SelectSectionCommand { get; private set; }

        protected IMassDataContextItem ContextItem { get; private set; }
        IMassDataContextItem IMassDataContextItemViewerViewModel.ContextItem => ContextItem;

        public MassDataContextItemProperty SearchMassDataProperty => Definition?.DataSource;

        /// <summary>
        /// Null while no context item was found in the applied context.
        /// </summary>
        public virtual MassDataMessage Message => ContextItem?.Message;

        public MassDataViewerViewModel(IMainThreadDispatcher mainThreadDispatcher, ICommandHandlerFactory commandHandlerFactory)
        {
            MainThreadDispatcher = mainThreadDispatcher;
            _commandHandlerFactory = commandHandlerFactory;
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // A data source without a context item name means the context's primary mass-data item
            // is used instead of a named one.
            var contextKey = Definition.DataSource?.ContextItemName;
            if (string.IsNullOrEmpty(contextKey))
            {
                if (context.TryGetPrimary<IMassDataContextItem>(out var massDataContextItem))
                {
                    ContextItem = massDataContextItem;
                }
            }
            else
            {
                if (context.TryGet<IMassDataContextItem>(contextKey, out var massDataContextItem))
                {
                    ContextItem = massDataContextItem;
                }
            }

            // If neither lookup succeeds, ContextItem keeps its earlier value, which may be null.
            if (!(ContextItem is null))
            {
                InitializeSections();
                ContextItem.MessageChanged += OnMessageChanged;
            }

            // Raised even without a context item, so bindings re-read Message (null in that case)
            // after the context is applied.
            TriggerMessageChanged();
        }

        private void InitializeSections()
        {
            if (!HasSections())
            {
                return;
            }

            SelectSectionCommand = new AsyncCommand(OnSelectSectionAsync);
        }

        protected bool HasSections()
        {
            if (!(ContextItem is IMassDataContextItemWithSections massDataContextItemWithSections))
            {
                return false;
            }

            // A null section list gives a null comparison, which counts as false, so one section
            // or none gives no section command.
            return massDataContextItemWithSections.AvailableSections?.Count() > 1;
        }

        private async Task OnSelectSectionAsync()
        {
            // The command runs with the owning form and this view model as context, so the handler
            // can reach ContextItem through the viewer interface.
            await _commandHandlerFactory.ExecuteOnceAsync(
                "dorvalin.internal.change_massdata_section",
                new FormCommandExecutionContext(OwnerForm, this));
        }

        private void OnMessageChanged(object sender, EventArgs e)
        {
            TriggerMessageChanged();
        }

        private void TriggerMessageChanged()
        {
            // Marshals the notification so UI bindings update on the main thread whatever thread
            // raised MessageChanged.
            MainThreadDispatcher.Invoke(() => OnPropertyChanged(nameof(Message)));
        }

        public override void OnUnload()
        {
            if (ContextItem != null)
            {
                // Unsubscribing lets the context item release this view model once the widget is
                // unloaded.
                ContextItem.MessageChanged -= OnMessageChanged;
            }

            base.OnUnload();
        }
    }
}
