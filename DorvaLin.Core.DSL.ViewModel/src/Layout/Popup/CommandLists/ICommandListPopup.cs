using System.Threading.Tasks;
using DorvaLin.Core.Framework.Command.Result;

namespace DorvaLin.Core.DSL.ViewModel.Layout.Popup.CommandLists
{
    /// <summary>
    /// Generiert ein Popup, in diesem eine Liste an Commands vom Typ ListCommand daregestellt werden können.
    /// in der Liste können nur Commands vom Typ ListCommandRenderer different behandelt werden!
    /// mit AssignFromCommandDefinition wird somit eine Werteliste generiert
    /// </summary>
    public interface ICommandListPopup
    {
        /// <summary>
        ///     Creates the dynamic popup from the service and returns the popup.
        /// </summary>
        /// <returns></returns>
        Task<CommandResult> ShowAsync();
    }
}
