using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
    /// <summary>
    /// One action entry of an address (a phone number to call, a mail address to write to, a web
    /// address to open), shown as a command item.
    /// </summary>
    public interface IAddressActionItem : ICommandItem
    {
    }
}
