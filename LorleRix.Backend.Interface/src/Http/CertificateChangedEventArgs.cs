/*
 * Event data holding a single Action, set once by the constructor and exposed read-only.
 */
using System;

namespace LorleRix.Backend.Interface.Http
{
    public class CertificateChangedEventArgs : EventArgs
    {
        public Action Action { get; }

        public CertificateChangedEventArgs(Action action)
        {
            Action = action;
        }
    }
}
