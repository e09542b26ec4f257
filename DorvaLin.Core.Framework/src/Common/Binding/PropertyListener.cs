/*
 * Subscribes to INotifyPropertyChanged for one property picked by a lambda and returns a
 * disposable that unsubscribes again. The property name is taken from the lambda body, and
 * PropertyChanged events are filtered by exact name match before the callback runs, either with no
 * arguments or with the new value read through reflection.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System;

namespace DorvaLin.Core.Framework.Common.Binding
{
    public static class PropertyListener
    {
        #region API

        public static System.IDisposable Create < TObjectType, TPropertyType > ( TObjectType propertyObject,
            Expression < System.Func < TObjectType, TPropertyType > > propertyExpression,
            System.Action changeCallback )
            where TObjectType : System.ComponentModel.INotifyPropertyChanged
        {
            // Only a plain member access such as o => o.Title yields a name; a method call, a
            // conversion or a null expression gives null.
            string memberName =
                ( propertyExpression?.Body as MemberExpression)?.Member?.Name;

            if ( string.IsNullOrEmpty ( memberName ) )
            {
                // Returns an inert listener: nothing was subscribed, so disposing it does nothing.
                return new DisposablePropertyListener();
            }

            // Kept as a named local function so the dispose action can remove exactly this handler
            // with -=.
            void onPropertyChanged ( object sender, PropertyChangedEventArgs eventArgs )
            {
                // Events whose PropertyName is null, empty or another name are ignored.
                if ( eventArgs.PropertyName == memberName )
                {
                    changeCallback ();
                }
            }

            propertyObject.PropertyChanged +=
                onPropertyChanged;

            var propertyListener =
                new DisposablePropertyListener( () =>
                {
                    // remove changed event handler.
                    propertyObject.PropertyChanged -= onPropertyChanged;
                } );

            return propertyListener;
        }

        public static System.IDisposable Create < TObjectType, TPropertyType > ( TObjectType propertyObject,
            Expression < System.Func < TObjectType, TPropertyType > > propertyExpression,
            Action< TPropertyType > changeCallback )
            where TObjectType : System.ComponentModel.INotifyPropertyChanged
        {
            // Unlike the overload above, the MemberInfo is kept so the handler can read the
            // property later.
            MemberInfo memberInfo = ( propertyExpression?.Body as MemberExpression)?.Member;

            string memberName =
                memberInfo?.Name;

            if ( string.IsNullOrEmpty ( memberName ) )
            {
                return new DisposablePropertyListener();
            }

            void onPropertyChanged ( object sender, PropertyChangedEventArgs eventArgs )
            {
                if ( eventArgs.PropertyName == memberName )
                {
                    // Reads the value from the sender rather than from the captured object, at the
                    // time the event arrives.
                    TPropertyType newValue =
                        ( TPropertyType )( memberInfo as PropertyInfo)?.GetValue ( sender );

                    changeCallback ( newValue );
                }
            }

            propertyObject.PropertyChanged +=
                onPropertyChanged;

            var propertyListener =
                new DisposablePropertyListener( () =>
                {
                    // remove changed event handler.
                    propertyObject.PropertyChanged -= onPropertyChanged;
                } );

            return propertyListener;
        }

        #endregion

        #region Sub classes

        /// <summary>
        /// Runs its dispose action at most once.
        /// </summary>
        private class DisposablePropertyListener : System.IDisposable
        {
            #region Properties

            private System.Action _disposeAction;

            #endregion
            #region Constructors

            public DisposablePropertyListener ( System.Action disposeAction = null )
            {
                this._disposeAction =
                    disposeAction;
            }

            #endregion

            #region System.IDisposable implementation

            public void Dispose()
            {
                this._disposeAction?.Invoke();
                // Clearing the action makes later Dispose calls no-ops, so the handler is removed
                // only once.
                this._disposeAction = null;
            }

            #endregion    
        }

        #endregion
    }
}
