/*
 * Wraps an optional callback as an IDisposable whose Dispose runs it; the callback stays settable
 * through the public property.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public class DelegateDisposable : System.IDisposable
    {
        #region Properties

        public System.Action OnDispose { get; set; }

        #endregion

        #region Constructors

        public DelegateDisposable ( System.Action onDispose = null )
        {
            if ( onDispose != null )
            {
                this.OnDispose =
                    onDispose;
            }
        }

        #endregion

        #region System.IDisposable implementation

        /// <summary>
        /// Each call runs the current callback, so disposing twice runs it twice.
        /// </summary>
        public void Dispose()
        {
            if ( this.OnDispose != null )
            {
                this.OnDispose ();
            }
        }

        #endregion
    }
}
