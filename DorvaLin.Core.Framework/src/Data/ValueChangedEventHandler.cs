/*
 * Signature of ICoreField.ValueChanged: sender plus change arguments.
 */
namespace DorvaLin.Core.Framework.Data
{
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs eventArgs);
}
