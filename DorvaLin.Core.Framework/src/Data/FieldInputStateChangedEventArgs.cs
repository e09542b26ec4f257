/*
 * Event data carrying a field's input state before and after a change, both set at construction
 * and read-only afterwards.
 */
using System;

namespace DorvaLin.Core.Framework.Data
{
    public class FieldInputStateChangedEventArgs : EventArgs
    {
        public FieldInputState PreviousInputState { get; }
        public FieldInputState NewInputState { get; }

        public FieldInputStateChangedEventArgs(FieldInputState previousInputState, FieldInputState newInputState)
        {
            PreviousInputState = previousInputState;
            NewInputState = newInputState;
        }
    }
}
