using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Threading.Extensions;
using DorvaLin.Core.Framework.Common;
using DorvaLin.Core.Framework.Form.Events;

namespace DorvaLin.Core.Framework.Form
{ // class FormParameters

    /// <summary>
    ///   Provides changes and/or extensions to an initial or composed
    ///   <see cref="IFormDefinition"/> or <see cref="IFormModel"/>.
    /// </summary>
    public class FormParameters
        : IFormParameters
    { // class FormParameters
        /// <summary>
        /// One logger is shared by every instance; it is only used to record handler failures
        /// swallowed by ExecuteEventAsync.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<FormParameters>();

        /// <summary>
        ///   Gets the <see cref="IFormParameter"/>s.
        /// </summary>
        private readonly IList<IFormParameter> _additionalParameters
            = new List<IFormParameter>();

        /// <summary>
        ///   Gets the <see cref="FormEventCollection"/>.
        /// </summary>
        private readonly FormEventCollection _events
            = new FormEventCollection();

        /// <summary>
        ///   Gets the <see cref="FormStyle"/> to use for this <see cref="IFormModel"/>.
        ///   Defaults to <code>null</code> for use of default for this platform.
        /// </summary>
        public FormStyle? Style { get; private set; }

        /// <summary>
        ///   Sets the <see cref="Style"/> of the
        ///   to be generate <see cref="IFormModel"/>.
        /// </summary>
        /// <param name="formStyle">The <see cref="FormStyle"/>.</param>
        /// <returns>
        ///   <em>this</em> for method chaining.
        /// </returns>
        public FormParameters WithStyle(FormStyle formStyle)
        { // WithStyle
            // Calling this again overwrites the earlier style; there is no way back to null, which
            // means the platform default.
            Style = formStyle;
            return this;
        } // WithStyle

        /// <summary>
        ///   Additionally adds an <see cref="IFormParameter"/> to this instance.
        /// </summary>
        /// <typeparam name="TParameterType">An <see cref="IFormParameter"/> type.</typeparam>
        /// <param name="parameter">An <see cref="IFormParameter"/> instance.</param>
        /// <returns>
        ///   <em>this</em> for method chaining.
        /// </returns>
        public FormParameters WithParameter<TParameterType>(TParameterType parameter)
            where TParameterType : IFormParameter
        { // WithParameter<TParameterType>
            // The cast only picks the non-generic overload, so both paths store into the same list
            // in call order.
            return WithParameter((IFormParameter)parameter);
        } // WithParameter<TParameterType>

        /// <summary>
        ///   Additionally adds an <see cref="IFormParameter"/> to this instance.
        /// </summary>
        /// <param name="parameter">An <see cref="IFormParameter"/> instance.</param>
        /// <returns>
        ///   <em>this</em> for method chaining.
        /// </returns>
        public FormParameters WithParameter(IFormParameter parameter)
        { // WithParameter
            // Duplicates and null are accepted as is; a null entry is never returned by the
            // getters, since OfType skips nulls.
            _additionalParameters.Add(parameter);
            return this;
        } // WithParameter


        /// <summary>
        ///   Additionally registers a <see cref="FormEventHandler{T}"/> with this instance.
        /// </summary>
        /// <typeparam name="TFormEvent">
        ///   The <see cref="FormEvent"/> type to handle.
        /// </typeparam>
        /// <param name="eventHandler">
        ///    The <see cref="FormEventHandler{T}"/>
        /// </param>
        /// <returns>
        ///   <em>this</em> for method chaining.
        /// </returns>
        public FormParameters WithEventHandler<TFormEvent>(FormEventHandler<TFormEvent> eventHandler)
            where TFormEvent : FormEvent
        { // WithEventHandler
            // Registration order and duplicate handling are left to FormEventCollection.
            _events.Register(eventHandler);
            return this;
        } // WithEventHandler

        /// <summary>
        ///   Gets the first additional <see cref="IFormParameter"/> requested for this
        ///   <see cref="IFormModel"/> of the specified <paramref name="formParameterType"/> type.
        /// </summary>
        /// <param name="formParameterType">The type of the <see cref="IFormParameter"/> determining the one to return.</param>
        /// <returns>
        ///   An <see cref="IFormParameter"/> or, if no additional <see cref="IFormParameter"/> could be found,
        ///   <c>null</c> otherwise.
        /// </returns>
        public IFormParameter GetParameter(Type formParameterType)
        { // GetParameter
            // Matching uses the exact runtime type, so a subclass instance is not found when its
            // base type is asked for, unlike the generic overload, which matches assignable types.
            return GetParameters<IFormParameter>().FirstOrDefault(formParameter => formParameter.GetType() == formParameterType);
        } // GetParameter

        /// <summary>
        ///   Gets an additional <see cref="IFormParameters"/> requested for this <see cref="IFormModel"/>.
        /// </summary>
        /// <typeparam name="TParameterType">The <see cref="IFormParameter"/> type.</typeparam>
        /// <returns>
        ///   An <see cref="IFormParameters"/> or, if no additional <see cref="IFormParameters"/> could be found,
        ///   <c>null</c> otherwise.
        /// </returns>
        public TParameterType GetParameter<TParameterType>()
            where TParameterType : IFormParameter
        { // GetParameter
            // When several parameters match, the one added first wins; with no match the result is
            // default, which is null for reference types.
            return GetParameters<TParameterType>().FirstOrDefault();
        } // GetParameter

        /// <summary>
        ///   Gets all additional <see cref="IFormParameters"/> requested for this <see cref="IFormModel"/>.
        /// </summary>
        /// <typeparam name="TParameterType">The <see cref="IFormParameter"/> type.</typeparam>
        /// <returns>
        ///   An <see cref="IEnumerable{IFormParameters}"/> of all additional <see cref="IFormParameters"/> for this <see cref="IFormModel"/>.
        /// </returns>
        public IEnumerable<TParameterType> GetParameters<TParameterType>()
            where TParameterType : IFormParameter
        { // GetParameters
            // OfType is lazy, so a caller enumerating later sees parameters added after this call;
            // enumerating while adding throws from the list.
            return _additionalParameters.OfType<TParameterType>();
        } // GetParameters

        /// <summary>
        ///   Executes all registered <see cref="FormEventHandler{TFormEvent}"/>s,
        ///   that can handle the provided <see cref="FormEvent"/>.
        /// </summary>
        /// <param name="formEvent">the <see cref="FormEvent"/> to execute.</param>
        /// <returns>an awaitable task.</returns>
        public async Task ExecuteEventAsync<TFormEvent>(TFormEvent formEvent)
            where TFormEvent : FormEvent
        { // ExecuteEventAsync
            // Any handler exception is caught and logged rather than rethrown, so one failing
            // event never stops the caller's navigation flow, but callers also cannot detect the
            // failure.
            try
            {
                // The continuation is not marshalled back to the caller's context, so code after
                // the await here must not touch UI state.
                await _events.ExecuteAsync(formEvent)
                             .DontMarshallContinuation();
            }
            catch (Exception ex)
            {
                // The form id falls back to "unknown" when the event has no form or definition,
                // giving e.g. "unknown.MyEvent"; formEvent itself must not be null or this line
                // throws inside the catch.
                Logger.Error("Error during form event execution: " + (formEvent.Form?.Definition?.Id ?? "unknown") + "." + formEvent.GetType().Name, ex);
            }
        } // ExecuteEventAsync

    } // class FormParameters
}
