/*
 * Lets the user switch which section of a mass-data context item is shown, through a popup that
 * lists one entry per available section. The item comes from the command's source object, or else
 * from the source widget's context item. The command runs only when such an item exists and offers
 * more than one section. Executing builds a command list whose entries each call SetSectionAsync
 * for their own section, then passes the popup to the window manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget.Command;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("dorvalin.internal.change_massdata_section")]
    public partial class ChangeMassDataSectionCommandHandler : CommandHandler
    {
        #region Fields

        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        #endregion
        
        #region Constructors & Factories

        public ChangeMassDataSectionCommandHandler(
            IPopupViewModelFactory popupViewModelFactory, 
            IWindowManager windowManager)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }
        #endregion
        
        #region Methods

        public override Task<CommandResult> ExecuteAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // The executability check is repeated here, so a missing item or a single section
            // returns Failure without showing any popup.
            if (!IsExecutable(ExecutionContext.SourceForm, ExecutionContext.SourceWidget))
            {
                return Task.FromResult(CommandResult.Failure);
            }

            IMassDataContextItemWithSections contextItem = GetContextItem();
            PopupViewModel popup = CreateSectionSelectorPopup(contextItem);
            // Success means only that the popup was shown. The section switch happens later, when
            // the user picks an entry, and its outcome never reaches this result.
            _windowManager.ShowPopup(popup);

            return Task.FromResult(CommandResult.Success);
        }

        protected override bool IsExecutable(Framework.Form.IFormViewModel sourceForm, Framework.Widget.WidgetViewModel sourceWidget)
        {
            IMassDataContextItemWithSections contextItem = GetContextItem();
            // A null section list counts as zero sections. For example, two sections pass, while
            // one or none fail because there is nothing to switch to.
            return contextItem != null && (contextItem.AvailableSections?.Count() ?? 0) > 1;
        }

        private IMassDataContextItemWithSections GetContextItem()
        {
            // When both are present, the source object takes precedence over the widget's context
            // item.
            if (ExecutionContext.TryGetSourceObject(out IMassDataContextItemWithSections contextItem))
            {
                return contextItem;
            }
            
            // The widget must be a context item viewer whose item also supports sections;
            // otherwise the method returns null and the command is not executable.
            if (ExecutionContext?.SourceWidget is IMassDataContextItemViewerViewModel widgetViewModel
                && widgetViewModel.ContextItem is IMassDataContextItemWithSections contextItemWithSections)
            {
                return contextItemWithSections;
            }

            return null;
        }

        private PopupViewModel CreateSectionSelectorPopup(IMassDataContextItemWithSections contextItem)
        {
            CommandListViewModel commandListViewModel = CreateCommandListForSections(contextItem);
            return CreatePopup(commandListViewModel);
        }
        
        private CommandListViewModel CreateCommandListForSections(IMassDataContextItemWithSections contextItem)
        {
            return new CommandListViewModel(CreateCommandsFromSections(contextItem));
        }

        private IEnumerable<ICommandItem> CreateCommandsFromSections(IMassDataContextItemWithSections contextItem)
        {
            // Entries follow the order of AvailableSections. Select is lazy, so the sections are
            // read when the command list enumerates the sequence, not here.
            return contextItem.AvailableSections.Select(section => new SectionCommandItem(contextItem, section));
        }

        /// <summary>
        /// Menu entry for one section: only the caption and the command vary, icon and description
        /// stay null, and the entry is always enabled and visible.
        /// </summary>
        private class SectionCommandItem : ICommandItem
        {
            public string Caption { get; }
            public string Description { get; }
            public ICrossImage Icon { get; }
            public string RightIcon { get; }
            public DorvaLin.Core.DSL.Model.Widget.Definition.Abstract.ButtonStyle Style => Model.Widget.Definition.Abstract.ButtonStyle.ICON_AND_CAPTION;
            public bool Enabled => true;
            public bool Visibility => true;
            public ICommand ExecuteCommand { get; }

            /// <summary>
            /// Subscriptions are ignored, since no value of the entry changes after construction.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                }
                remove
                {
                }
            }

            public SectionCommandItem(IMassDataContextItemWithSections contextItem, MassDataSection section)
            {
                Caption = section.Caption;
                // The lambda captures this entry's own section, so running the command switches
                // the context item to exactly that section.
                ExecuteCommand = new AsyncCommand(async () => await contextItem.SetSectionAsync(section));
            }
        }
        #endregion
    }
}
