/*
 * Event handler delegate taking a sender and ProgressChangedEventArgs.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Progress
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs eventArgs);
}
