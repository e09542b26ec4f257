/*
 * Toggle behaviour values: None or AtLeastOne.
 */
namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings
{
    public enum ToggleOption
    {
        None = 0,
        AtLeastOne = 1
    }
}
