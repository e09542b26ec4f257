/*
 * Extension helpers that add entries to an IDisposableContainer's list and later dispose them;
 * callbacks are wrapped as DelegateDisposable through Disposable.Create.
 */
namespace DorvaLin.Core.Framework.Common.Binding
{
    public static class IDisposableContainerExtensions
    {
        #region API

        /// <summary>
        /// A null container or a null list is silently ignored.
        /// </summary>
        public static void AddDisposable<T> ( this T subscriptable, System.IDisposable disposable ) where T : IDisposableContainer
        {
            if ( subscriptable == null || subscriptable.Disposables == null )
            {
                return;
            }

            subscriptable.Disposables.Add( disposable );
        }

        public static void AddDisposable<T> ( this T disposableContainer, System.Action onDispose ) where T : IDisposableContainer
        {
            if ( onDispose == null )
            {
                return;
            }

            System.IDisposable disposable =
                Disposable.Create( onDispose );

            disposableContainer.Disposables.Add ( disposable );
        }

        /// <summary>
        /// Disposes entries in insertion order; a null list makes this a no-op, and the entries
        /// stay in the list afterwards.
        /// </summary>
        public static void DisposeSubscriptions<T> ( this T subscriptable  ) where T : IDisposableContainer
        {
            subscriptable.Disposables?.ForEach ( ( s ) => { s.Dispose(); } );
        }

        #endregion
    }
}
