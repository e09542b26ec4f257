/*
 * Input states a field can take, and the handler signature for input state change events.
 */
namespace DorvaLin.Core.Framework.Data
{
    public enum FieldInputState
    {
        Editable,
        ReadOnly,
        Disabled
    }

    public delegate void FieldInputStateChangedEventHandler(object sender, FieldInputStateChangedEventArgs e);
}
