/*
 * Wraps two caller-supplied callbacks that check and perform the hiding of one flyout, passing the
 * token itself to each; disposing drops both callbacks.
 */
using System;

namespace DorvaLin.Core.Framework.Layout
{
    public class FlyoutToken : IDisposable
    {
        /// <summary>
        /// Reports false when no visibility callback was given or after Dispose.
        /// </summary>
        public bool Visible => _visibleFunc?.Invoke(this) == true;

        private Func<FlyoutToken, bool> _visibleFunc;
        private Action<FlyoutToken> _hideAction;

        public FlyoutToken(Func<FlyoutToken, bool> visibleFunc, Action<FlyoutToken> hideAction)
        {
            _visibleFunc = visibleFunc;
            _hideAction = hideAction;
        }

        public void Hide()
        {
            _hideAction?.Invoke(this);
        }
        
        public void Dispose()
        {
            _visibleFunc = null;
            _hideAction = null;
        }
    }
}
