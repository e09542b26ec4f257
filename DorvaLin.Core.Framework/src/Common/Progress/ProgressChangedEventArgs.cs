/*
 * Carries a tracker's new busy state when its ProgressChanged event fires.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Progress
{
    public class ProgressChangedEventArgs : EventArgs
    {
        public bool HasProgress { get; }

        public ProgressChangedEventArgs(bool hasProgress)
        {
            HasProgress = hasProgress;
        }
    }
}
