/*
 * Disposable state holder whose items are set and read by generic type, with reads following the
 * Try pattern.
 */
using System;

namespace DorvaLin.Core.Framework.Common.View
{
    public interface IViewState : IDisposable
    {
        bool TryGetStateItem<TStateItem>(out TStateItem stateItem);

        void SetStateItem<TStateItem>(TStateItem stateItem);
    }
}
