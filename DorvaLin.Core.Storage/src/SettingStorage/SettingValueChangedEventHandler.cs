namespace DorvaLin.Core.Storage.SettingStorage
{
    /// <summary>
    /// Raised by a setting after a changed value was stored.
    /// </summary>
    public delegate void SettingValueChangedEventHandler();
}
