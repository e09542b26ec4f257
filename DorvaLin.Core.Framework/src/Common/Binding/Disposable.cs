/*
 * Factory helpers that turn callbacks into disposables, either as a single DelegateDisposable or
 * as a DisposableContainer holding several entries.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public static class Disposable
    {
        #region API

        public static System.IDisposable AsDisposable( this System.Action onDispose )
        {
            return new DelegateDisposable ( onDispose );
        }

        public static System.IDisposable Create ( System.Action onDispose )
        {
            return new DelegateDisposable( onDispose );
        }

        /// <summary>
        /// Holds the reference only weakly, so the returned disposable does not keep the object
        /// alive; if the object has been collected by the time Dispose runs, the callback is
        /// skipped. Otherwise the callback gets the recovered target as its argument.
        /// </summary>
        public static System.IDisposable Create < T > ( T reference, System.Action< T > onDispose ) where T : class
        {
            System.WeakReference< T > weakReference =
                new System.WeakReference< T > ( reference );

            System.Action unloadHandler =
                () =>
                {
                    T target = null;

                    if ( weakReference.TryGetTarget ( out target ) )
                    {
                        onDispose ( target );
                    }
                };

            return new DelegateDisposable ( unloadHandler );
        }

        public static DisposableContainer CreateContainer ( params System.Action[] onDispose )
        {
              return 
                new DisposableContainer( onDispose );
        }

        /// <summary>
        /// Passes null for the callback, so the container starts with just the given disposables,
        /// in order.
        /// </summary>
        public static DisposableContainer CreateContainer ( params System.IDisposable[] disposables )
        {
              return 
                new DisposableContainer( null, disposables );
        }

        #endregion
    }
}
