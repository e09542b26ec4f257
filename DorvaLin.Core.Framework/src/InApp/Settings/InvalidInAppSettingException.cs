/*
 * Exception naming an invalid in-app setting; the given name appears quoted in its message.
 */
using System;

namespace DorvaLin.Core.Framework.InApp.Settings
{
    public class InvalidInAppSettingException
        : Exception
    {
        public InvalidInAppSettingException(string settingName)
            : base($"An invalid in-app setting name is specified: \"{settingName}\".")
        {
        }
    }
}
