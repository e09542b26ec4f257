/*
 * Event arguments that carry one error message string, set at construction and read-only.
 */
using System;

namespace DorvaLin.Core.Framework.Context
{
    public class ContextErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; }

        public ContextErrorEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }
    }
}
