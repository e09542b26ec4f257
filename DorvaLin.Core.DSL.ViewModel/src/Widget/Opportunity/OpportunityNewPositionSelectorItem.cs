/*
 * Wraps a caption and an action as a fixed command entry. Its description, icon and right icon are
 * empty, its style is caption-only, and it is always enabled and visible.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Opportunity
{
    public sealed class OpportunityNewPositionSelectorItem : ICommandItem
    {
        public string Caption { get; }
        public string Description => string.Empty;
        public ICrossImage Icon => null;
        public string RightIcon => string.Empty;
        public ButtonStyle Style => ButtonStyle.CAPTION;
        public bool Enabled => true;
        public bool Visibility => true;
        public ICommand ExecuteCommand { get; }

        /// <summary>
        /// No property ever changes after construction, so subscriptions are accepted and then
        /// discarded.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        public OpportunityNewPositionSelectorItem(string caption, Action action)
        {
            Caption = caption;
            ExecuteCommand = new SimpleCommand(action);
        }
    }
}
