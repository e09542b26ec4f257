/*
 * Sets screen brightness and returns an IDisposable handle tied to that change.
 */
using System;
using LorleRix.Backend;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public interface IDisplayService
    {
        IDisposable SetBrightness(float brightness);
    }
}
