/*
 * Gives a disposable object a mutable list of further IDisposable items next to its own Dispose
 * method.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public interface IDisposableContainer : IDisposable
    {
        List<IDisposable> Disposables { get; }
    }
}
