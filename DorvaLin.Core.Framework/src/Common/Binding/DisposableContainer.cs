/*
 * Collects disposables in a list and disposes them in insertion order when it is disposed itself;
 * callbacks are first wrapped by the extension helpers.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public class DisposableContainer : IDisposableContainer
    {
        #region Properties

        public List< System.IDisposable > Disposables { get; private set; } =
            new List< System.IDisposable >();

        #endregion

        #region Constructors

        /// <summary>
        /// A non-null callback is stored ahead of the listed disposables; Array.ForEach throws if
        /// the array itself is null.
        /// </summary>
        public DisposableContainer ( System.Action onDispose = null, params System.IDisposable [] disposables )
        {
            if ( onDispose != null )
            {
                this.AddDisposable( onDispose );
            }

            System.Array.ForEach( disposables, ( d ) =>
            {
                this.AddDisposable( d );
            } );
        }

        public DisposableContainer ( params System.Action [] onDispose )
        {
            System.Array.ForEach( onDispose, ( od ) =>
            {
                this.AddDisposable( od );
            } );
        }

        #endregion

        #region System.IDisponsable implementation

        /// <summary>
        /// The list is not cleared, so a second Dispose disposes every entry again.
        /// </summary>
        public void Dispose()
        {
            this.DisposeSubscriptions();
        }

        #endregion
    }
}
