namespace DorvaLin.Core.Base.Setting
{
    /// <summary>
    /// Provides the necessary functionality in order to persist and reload setting values to and from the local storage.
    /// </summary>
    public interface ISettingStorage
    {
        /// <summary>
        /// Stores the specified setting value with the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the setting to add or set.</typeparam>
        /// <param name="key">The unique repository id of the setting.</param>
        /// <param name="value">The setting value.</param>
        void Store<T>(string key, T value);

        /// <summary>
        /// Tries to read the setting identified by the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the setting to read.</typeparam>
        /// <param name="key">The unique identifier of the setting to read.</param>
        /// <param name="defaultValue">The default setting to be returned in case the setting could not be found.</param>
        /// <returns>
        /// Returns the found setting value corresponding to the specified key.
        /// In case the setting value identified by the specified could not be found,
        /// the specified setting value is returned.
        /// </returns>
        T Read<T>(string key, T defaultValue);

        /// <summary>
        /// Deletes the setting with the specified key.
        /// </summary>
        /// <param name="key">The unique repository id of the setting to delete.</param>
        void Delete(string key);
    }
}
