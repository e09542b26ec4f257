/*
 * A popup list entry built from one command handler. Caption, description, icon, style and command
 * id are copied from the handler's definition at construction and never change afterwards, so
 * PropertyChanged has empty accessors and raises nothing.
 */
using System.ComponentModel;
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action
{
    public class CommandActionListCommandItem : ICommandItem
    {
        #region Properties
        public string Caption { get; }
        public string Description { get; }
        public ICrossImage Icon { get; }

        public string RightIcon { get; }

        public ButtonStyle Style { get; }
        
        public bool Enabled { get; }

        public bool Visibility { get; } 
        
        public ICommand ExecuteCommand { get; }
        
        public string CommandId { get; }

        #endregion
        
        public CommandActionListCommandItem( IImageProviders imageProviders, ICommandHandler commandHandler)
        {
            Caption = (string)commandHandler.Definition.Label;
            Description = (string)commandHandler.Definition.Description;
            Icon = imageProviders.GetIconImage(commandHandler.Definition.Icon, IconImageOptions.Default);
            
            // Any style beyond the three listed falls back to the default ButtonStyle. 016's ButtonStyle has no
            // emphasis (neutral/primary/danger) members; the emphasised items show icon and caption.
            Style = commandHandler.Definition.Style switch
            {
                CommandStyle.Neutral => ButtonStyle.ICON_AND_CAPTION,
                CommandStyle.Primary => ButtonStyle.ICON_AND_CAPTION,
                CommandStyle.Danger => ButtonStyle.ICON_AND_CAPTION,
                _ => default(ButtonStyle)
            };
			
            // Entries are always enabled and visible. CommandActionButtonViewModel builds them
            // only from handlers it found executable.
            Enabled = true;
            Visibility = true;

            // Runs the captured handler's ExecuteAsync; unlike the button's own commands, no
            // repeated-execution delay is set.
            ExecuteCommand = new AsyncCommand(() => commandHandler?.ExecuteAsync());

            CommandId = commandHandler.Definition.Id;		
        }

        public event PropertyChangedEventHandler PropertyChanged { add {} remove{} }
    }
}
