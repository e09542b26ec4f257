/*
 * Binds a target object's property to an IValueEvaluator so the property follows the evaluator's
 * value. ValueEvaluatorPropertyChainBuilder gives a fluent path: Create takes the main-thread
 * dispatcher, For picks the target object and property lambda, To picks the evaluator and value
 * conversion, and optional settings come before Apply. Apply subscribes to ValueChanged and runs a
 * first update; each update awaits the evaluator, converts the result, skips it when it equals the
 * current property value, and otherwise hands the reflection write to the dispatcher. Dispose
 * unsubscribes and can unload the evaluator.
 */
using System.Runtime.CompilerServices;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DorvaLin.Core.Framework.Common.Evaluators;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;

namespace DorvaLin.Core.Framework.Common.Binding
{
    /// <summary>
    /// Non-generic base returned by Apply, so callers can hold and dispose a chain without knowing
    /// its type arguments; it also hosts the reflection read helpers used by the builder structs.
    /// </summary>
    public abstract class ValueEvaluatorPropertyChain : System.IDisposable
    {
        #region System.IDisposable implementation

        public abstract void Dispose();

        #endregion

        #region API

        /// <summary>
        /// Resolves the property from a lambda such as o =&gt; o.Count; a field access or any other
        /// expression gives a null PropertyInfo and therefore the default value.
        /// </summary>
        internal static TPropertyValue GetPropertyValue < TPropertyOwner, TPropertyValue > ( TPropertyOwner propertyOwner,
            Expression< System.Func< TPropertyOwner, TPropertyValue > > propertyExpression )
        {
            PropertyInfo propertyInfo =
                ( propertyExpression?.Body as MemberExpression)?.Member as PropertyInfo;

            return
                GetPropertyValue < TPropertyValue > ( propertyOwner, propertyInfo );
        }

        protected static TPropertyValue GetPropertyValue < TPropertyValue > ( object propertyOwner,
            PropertyInfo propertyInfo )
        {
            if ( propertyOwner == null ||
                 propertyInfo == null )
            {
                return default ( TPropertyValue );
            }

            TPropertyValue propertyValue;

            // Any exception from the getter or from the cast also yields the default value instead
            // of propagating.
            try
            {
                propertyValue =
                   ( TPropertyValue )propertyInfo.GetValue ( propertyOwner );
            }
            catch
            {
                propertyValue =
                   default( TPropertyValue );
            }

            return
                propertyValue;
        }

        #endregion
    }

    /// <summary>
    /// Does the binding work; the builder creates it in To, and its fluent settings are explicit
    /// interface members, reachable only through IConfiguredValueEvaluatorPropertyChain.
    /// </summary>
    internal class ValueEvaluatorPropertyChain< TPropertyValue, TEvaluatorValue > : ValueEvaluatorPropertyChain,
        ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain
    {
        #region Procedures

        private readonly IMainThreadDispatcher
            _mainThreadDispatcher;

        private object _targetPropertyOwner;

        private System.Reflection.PropertyInfo _propertyInfo;

        private IValueEvaluator< TEvaluatorValue > _sourceValueEvaluator;

        /// <summary>
        /// Maps each evaluator result to the property type, for example substituting a fallback for
        /// a null nullable.
        /// </summary>
        private System.Func< TEvaluatorValue, TPropertyValue > _valueConverter;

        /// <summary>
        /// Passed to every GetValueAsync call; the builder sets it from the property value read
        /// when To was called, or from an explicit default.
        /// </summary>
        private TEvaluatorValue _defaultEvaluatorValue;

        private IProgressTracker _progressTracker;

        /// <summary>
        /// When true, Dispose also calls OnUnload on the evaluator; the builder's To overloads
        /// default it to true.
        /// </summary>
        private readonly bool _unloadEvaluatorOnDispose;

        private bool _alwaysSetUnchangedPropertyValues;

        #endregion

        #region Constructors

        public ValueEvaluatorPropertyChain ( IMainThreadDispatcher mainThreadDispatcher, IValueEvaluator< TEvaluatorValue > sourceValueEvaluator,
            object targetPropertyOwner, System.Reflection.PropertyInfo propertyInfo, System.Func< TEvaluatorValue, TPropertyValue > valueConverter,
            TEvaluatorValue defaultEvaluatorValue, bool unloadEvaluatorOnDispose )
        {
            _mainThreadDispatcher = mainThreadDispatcher;

            this._sourceValueEvaluator =
                sourceValueEvaluator;

            this._targetPropertyOwner =
                targetPropertyOwner;

            this._propertyInfo =
                propertyInfo;

            this._valueConverter =
                valueConverter;

            this._defaultEvaluatorValue =
                defaultEvaluatorValue;

            _unloadEvaluatorOnDispose =
                unloadEvaluatorOnDispose;
        }

        #endregion

        #region ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain implementation

        /// <summary>
        /// Configure before Apply: Apply starts the first update at once, and the tracker is read
        /// when an update begins.
        /// </summary>
        ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain.WithProgressTracker ( IProgressTracker progressTracker )
        {
            this._progressTracker =
                progressTracker;

            return this;
        }

        ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain.AlwaysSetUnchangedPropertyValues()
        {
            _alwaysSetUnchangedPropertyValues =
                true;

            return this;
        }

        /// <summary>
        /// The task from ApplyAsync is not awaited here, so the property may not yet hold the
        /// evaluator's value when this returns.
        /// </summary>
        ValueEvaluatorPropertyChain ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain.Apply()
        {
            this.ApplyAsync().Forget();

            return this;
        }

        async Task< ValueEvaluatorPropertyChain > ValueEvaluatorPropertyChainBuilder.IConfiguredValueEvaluatorPropertyChain.ApplyAsync()
        {
            // Calls the private ApplyAsync below; explicit interface members are not reachable by
            // simple name, so this does not recurse.
            await this.ApplyAsync();

            return this;
        }

        private async Task ApplyAsync()
        {
            // Subscribes before the first evaluation, so a change raised while it is pending
            // starts another update.
            this._sourceValueEvaluator.ValueChanged +=
                this.OnSourceValueChanged;

            await this.UpdateAsync();
        }

        #endregion  

        #region ValueEvaluatorPropertyChain implementation

        /// <summary>
        /// Updates are not serialized: each ValueChanged starts one without awaiting it, so several
        /// may run at once.
        /// </summary>
        public async Task UpdateAsync()
        {
            this._progressTracker?.Start();

            try
            {
                var evaluatorValue =
                    await this._sourceValueEvaluator.GetValueAsync ( this._defaultEvaluatorValue );

                SetTargetValue ( evaluatorValue );
            }
            finally
            {
                // Runs even if GetValueAsync throws, so each Start is matched by one Finish.
                this._progressTracker?.Finish();
            }
        }

        private void SetTargetValue( TEvaluatorValue newEvaluatorValue )
        {
            // Also reached after Dispose, which nulls the owner, so an update that finishes late
            // writes nothing and never calls the cleared converter.
            if ( _targetPropertyOwner == null ||
                 _propertyInfo == null )
            {
                return;
            }

            var oldValue =
                ValueEvaluatorPropertyChain.GetPropertyValue < TPropertyValue > ( _targetPropertyOwner, _propertyInfo );

            var newValue =
                _valueConverter ( newEvaluatorValue );

            // Example: with the check active, an old value "Ready" and a new value "Ready" return
            // here with no write, while a new value "Busy" goes on to the dispatcher.
            if ( !this._alwaysSetUnchangedPropertyValues &&
                  EqualityComparer < TPropertyValue >.Default.Equals ( oldValue, newValue ) )
            {
                return;
            }

            // The read and the comparison run on the calling thread; only the write goes through
            // the dispatcher.
            _mainThreadDispatcher.Invoke( () =>
            {
                // Exceptions thrown by the setter are swallowed; the chain stays subscribed and
                // later changes are still applied.
                try
                {
                    // The field is read again when the delegate runs, so if Dispose has cleared it
                    // by then, nothing is written.
                    if ( _targetPropertyOwner != null )
                    {
                        _propertyInfo?.SetValue ( _targetPropertyOwner, newValue );
                    }
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Starts a fresh update without awaiting it; the sender argument is unused, since only the
        /// one evaluator is subscribed.
        /// </summary>
        private void OnSourceValueChanged ( IValueEvaluator valueEvaluator )
        {
            UpdateAsync().Forget();
        }

        public override void Dispose()
        {
            // A second Dispose skips this block because the evaluator was cleared, so OnUnload
            // runs at most once per chain.
            if ( this._sourceValueEvaluator != null )
            {
                this._sourceValueEvaluator.ValueChanged -=
                    this.OnSourceValueChanged ;

                if ( this._unloadEvaluatorOnDispose )
                {
                    this._sourceValueEvaluator.OnUnload();
                }

                this._sourceValueEvaluator = null;
            }

            // The property info stays set; the owner check in SetTargetValue is what stops later
            // writes.
            this._targetPropertyOwner = null;
            this._valueConverter = null;
        }

        #endregion
    }

    /// <summary>
    /// Entry point of the fluent API, for example Create(dispatcher).For(view, v =&gt;
    /// v.Count).To(evaluator).Apply().
    /// </summary>
    public static class ValueEvaluatorPropertyChainBuilder
    {
        #region API

        public static ValueEvaluatorPropertyChainTargetConfigurator Create ( IMainThreadDispatcher mainThreadDispatcher )
        {
            return
                new ValueEvaluatorPropertyChainTargetConfigurator( mainThreadDispatcher );
        }

        /// <summary>
        /// For an evaluator of the property's own type: the converter is the identity, and the
        /// property's current value becomes the evaluator default.
        /// </summary>
        public static IConfiguredValueEvaluatorPropertyChain To <TPropertyOwner, TPropertyValue> (
            this ValueEvaluatorPropertyChainSourceConfigurator< TPropertyOwner, TPropertyValue > sourceConfigurator,
            IValueEvaluator < TPropertyValue > sourceValueEvaluator,
            bool unloadEvaluatorOnDispose = true )
        {
            return
                sourceConfigurator.To < TPropertyValue > ( sourceValueEvaluator, ( TPropertyValue evaluatorValue ) =>
                {
                    return
                        evaluatorValue;
                }, sourceConfigurator.CurrentValue, unloadEvaluatorOnDispose );
        }

        public static IConfiguredValueEvaluatorPropertyChain To <TPropertyOwner, TPropertyValue> (
            this ValueEvaluatorPropertyChainSourceConfigurator< TPropertyOwner, TPropertyValue > sourceConfigurator,
            IValueEvaluator < TPropertyValue? > sourceValueEvaluator,
            bool unloadEvaluatorOnDispose = true )
            where TPropertyValue : struct
        {
            // Read once here, so the fallback stays fixed for the chain's lifetime. Example: if
            // Count is 5 now, a later null result converts to 5 and a result of 7 converts to 7.
            var originalPropertyValue =
                sourceConfigurator.CurrentValue;

            return
                sourceConfigurator.To < TPropertyValue? > ( sourceValueEvaluator, (TPropertyValue? evaluatorValue) =>
                {
                    return
                        evaluatorValue.GetValueOrDefault ( originalPropertyValue );
                }, originalPropertyValue, unloadEvaluatorOnDispose );
        }

        /// <summary>
        /// Like the previous overload, but null results map to the given defaultValue instead of
        /// the current property value.
        /// </summary>
        public static IConfiguredValueEvaluatorPropertyChain To <TPropertyOwner, TPropertyValue> (
            this ValueEvaluatorPropertyChainSourceConfigurator< TPropertyOwner, TPropertyValue > sourceConfigurator,
            IValueEvaluator < TPropertyValue? > sourceValueEvaluator, TPropertyValue defaultValue,
            bool unloadEvaluatorOnDispose = true )
            where TPropertyValue : struct
        {
            return
                sourceConfigurator.To < TPropertyValue? > ( sourceValueEvaluator, (TPropertyValue? evaluatorValue) =>
                {
                    return
                        evaluatorValue.GetValueOrDefault ( defaultValue );
                }, defaultValue, unloadEvaluatorOnDispose );
        }

        #endregion

        #region Structs

        public readonly struct ValueEvaluatorPropertyChainTargetConfigurator
        {
            #region Procedures

            private readonly IMainThreadDispatcher _mainThreadDispatcher;

            #endregion
            #region Constructors

            internal ValueEvaluatorPropertyChainTargetConfigurator ( IMainThreadDispatcher mainThreadDispatcher )
            {
                this._mainThreadDispatcher =
                    mainThreadDispatcher;
            }

            #endregion

            #region API

            public ValueEvaluatorPropertyChainSourceConfigurator< TPropertyOwner, TPropertyValue > For < TPropertyOwner, TPropertyValue > ( TPropertyOwner targetPropertyOwner, 
                Expression< Func < TPropertyOwner, TPropertyValue > > targetPropertyExpression )
            {
                return
                    new ValueEvaluatorPropertyChainSourceConfigurator < TPropertyOwner, TPropertyValue > ( _mainThreadDispatcher, targetPropertyOwner, targetPropertyExpression );
            }

            #endregion
        }

        /// <summary>
        /// Carries the dispatcher, target and property lambda from For to To; being a readonly
        /// struct, each step passes copies rather than shared state.
        /// </summary>
        public readonly struct ValueEvaluatorPropertyChainSourceConfigurator< TPropertyOwner, TPropertyValue >
        {
            #region Procedures

            private readonly IMainThreadDispatcher _mainThreadDispatcher;

            private readonly TPropertyOwner _targetPropertyOwner;

            private readonly Expression< System.Func< TPropertyOwner, TPropertyValue > > _targetPropertyExpression;

            #endregion
            #region Properties

            /// <summary>
            /// Reads the target property now through reflection, giving the default when the owner
            /// is null or the lambda is not a property access.
            /// </summary>
            internal TPropertyValue CurrentValue
            {
                get
                {
                    return
                        ValueEvaluatorPropertyChain.GetPropertyValue < TPropertyOwner, TPropertyValue > ( _targetPropertyOwner, _targetPropertyExpression );
                }
            }

            #endregion
            #region Constructors

            internal ValueEvaluatorPropertyChainSourceConfigurator ( IMainThreadDispatcher mainThreadDispatcher, TPropertyOwner targetPropertyOwner,
                Expression< Func < TPropertyOwner, TPropertyValue > > targetPropertyExpression )
            {
                this._mainThreadDispatcher =
                    mainThreadDispatcher;

                this._targetPropertyOwner =
                    targetPropertyOwner;

                this._targetPropertyExpression =
                    targetPropertyExpression;
            }

            #endregion

            #region API

            internal IConfiguredValueEvaluatorPropertyChain To < TEvaluatorValue > ( IValueEvaluator < TEvaluatorValue > sourceValueEvaluator, 
                Func < TEvaluatorValue, TPropertyValue > valueConverter, TEvaluatorValue defaultEvaluatorValue, bool unloadEvaluatorOnDispose )
            {
                // A null PropertyInfo is not rejected here; the resulting chain simply never reads
                // or writes the property.
                var propertyInfo =
                    ( _targetPropertyExpression?.Body as MemberExpression)?.Member as PropertyInfo;

                return
                    new ValueEvaluatorPropertyChain < TPropertyValue, TEvaluatorValue > ( this._mainThreadDispatcher, sourceValueEvaluator, this._targetPropertyOwner,
                        propertyInfo, valueConverter, defaultEvaluatorValue, unloadEvaluatorOnDispose );
            }

            #endregion
        }

        #endregion

        #region Interfaces

        /// <summary>
        /// Returned by To; the settings return the same instance for chaining, and Apply or
        /// ApplyAsync finishes the chain.
        /// </summary>
        public interface IConfiguredValueEvaluatorPropertyChain
        {
            IConfiguredValueEvaluatorPropertyChain WithProgressTracker ( IProgressTracker progressTracker );

            IConfiguredValueEvaluatorPropertyChain AlwaysSetUnchangedPropertyValues();

            ValueEvaluatorPropertyChain Apply();

            /// <summary>
            /// Completes after the first evaluation and the hand-off of its write, returning the
            /// same chain Apply would.
            /// </summary>
            Task< ValueEvaluatorPropertyChain > ApplyAsync();
        }

        #endregion
    }
}
