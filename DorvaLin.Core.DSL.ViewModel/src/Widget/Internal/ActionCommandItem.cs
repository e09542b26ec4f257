/*
 * Wraps a command handler as a bindable command item by copying its definition's label,
 * description and icon, translating its command style into a button style and exposing its async
 * execution as a command. Every property is set once in the constructor.
 */
using System.ComponentModel;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal
{
    public class ActionCommandItem : ICommandItem, INotifyPropertyChanged
    {
        public string Caption { get; }

        public string Description { get; }

        public string Icon { get; }

        public string RightIcon { get; }

        public ButtonStyle Style { get; }

        public bool Enabled { get; }

        public bool Visibility { get; }

        public System.Windows.Input.ICommand ExecuteCommand { get; }

        public string CommandId { get; }

        public ActionCommandItem(ICommandHandler commandHandler)
        {
            Caption = (string)commandHandler.Definition.Label;
            Description = (string)commandHandler.Definition.Description;
            Icon = commandHandler.Definition.Icon;

            // Only the three listed styles are mapped; any other style leaves Style at the enum's
            // default value.
            switch (commandHandler.Definition.Style)
            {
                case CommandStyle.ActionButton:
                    Style = ButtonStyle.Tertiary;
                    break;
                case CommandStyle.CancelButton:
                    Style = ButtonStyle.NegativeTertiary;
                    break;
                case CommandStyle.MainButton:
                    Style = ButtonStyle.Primary;
                    break;
            }

            Enabled = true;
            Visibility = true;

            // The lambda captures the handler, so ExecuteAsync runs on each invocation rather than
            // during construction.
            ExecuteCommand = new AsyncCommand(() => commandHandler?.ExecuteAsync());
            // Throws InvalidCastException if the definition does not derive from
            // BaseCommandDefinition.
            CommandId = ((BaseCommandDefinition)commandHandler.Definition).Id;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
