/*
 * Gives an action item one read-only System.Windows.Input.ICommand named Action.
 */
using System.Windows.Input;

namespace DorvaLin.Core.Framework.Common.Controls.Base
{
    public interface ICrossActionItem
    {
        ICommand Action { get; }
    }
}
