/*
 * Exception for a refused change to an in-app setting; it carries a fixed message.
 */
using System;

namespace DorvaLin.Core.Framework.InApp.Settings
{
    public class UnauthorizedInAppSettingChangeException
        : Exception
    {
        public UnauthorizedInAppSettingChangeException()
            : base("The in-app setting change is not allowed.")
        {
        }
    }
}
