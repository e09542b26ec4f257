/*
 * Where a login preset came from: default, demo, app config or activation.
 */
namespace DorvaLin.CrossApp.Core.Login.Presets
{
    public enum LoginPresetSource
    {
        Default = 0,
        Demo = 1,
        AppConfig = 2,
        Activation = 3
    }
}
