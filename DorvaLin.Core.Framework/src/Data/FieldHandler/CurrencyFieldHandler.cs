/*
 * Wraps another field handler so that an empty currency field shows the session's currency code
 * instead of a blank. Create picks the wrapper: when the wrapped handler also tracks dirty state,
 * the database variant is returned so IsDirty stays reachable. Locking, rights, input state and
 * stored values all pass through to the wrapped handler. GetValue substitutes the default, and
 * SetValue records whether the last write cleared the field.
 */
using System;
using VelreRa.Util;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Session;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    internal class CurrencyFieldHandler : IFieldHandler
    {
        private readonly ISession _session;
        private readonly IFieldHandler _wrappedFieldHandler;

        /// <summary>
        /// Every SetValue call sets this flag. It is true when the last written value was null or
        /// empty, which stops GetValue from filling in the default again. It starts false.
        /// </summary>
        private bool _clearedExplicitly;

        public static IFieldHandler Create(ISession session, IFieldHandler wrappedFieldHandler)
        {
            if (wrappedFieldHandler is IDatabaseFieldHandler databaseFieldHandler)
            {
                return new CurrencyDatabaseFieldHandler(session, databaseFieldHandler);
            }

            return new CurrencyFieldHandler(session, wrappedFieldHandler);
        }

        /// <summary>
        /// Adds IsDirty by forwarding to the same wrapped handler, keeping this wrapper usable
        /// wherever an IDatabaseFieldHandler is expected.
        /// </summary>
        private class CurrencyDatabaseFieldHandler : CurrencyFieldHandler, IDatabaseFieldHandler
        {
            private readonly IDatabaseFieldHandler _wrappedDatabaseFieldHandler;

            public CurrencyDatabaseFieldHandler(ISession session, IDatabaseFieldHandler wrappedFieldHandler)
                : base(session, wrappedFieldHandler)
            {
                _wrappedDatabaseFieldHandler = wrappedFieldHandler;
            }

            public bool IsDirty(IFieldHandlerField field)
            {
                return _wrappedDatabaseFieldHandler.IsDirty(field);
            }
        }

        public FieldInputState? InputStateOverride => _wrappedFieldHandler.InputStateOverride;

        protected CurrencyFieldHandler(ISession session, IFieldHandler wrappedFieldHandler)
        {
            _session = session;
            _wrappedFieldHandler = wrappedFieldHandler;
        }

        public bool IsLocked(IFieldHandlerField field)
        {
            return _wrappedFieldHandler.IsLocked(field);
        }

        public FieldRight GetRight(IFieldHandlerField field)
        {
            return _wrappedFieldHandler.GetRight(field);
        }

        public T GetValue<T>(IFieldHandlerField field)
        {
            var retVal = _wrappedFieldHandler.GetValue<T>(field);

            // If a currency-related field value is empty and the user has not explicitly cleared
            // the value then we want to display the current currency in the field.
            if (String.IsNullOrEmpty(retVal as string) && !_clearedExplicitly)
            {
                // Suppose nothing is stored, the field was never explicitly cleared and the
                // session currency code is "EUR". Then "EUR" is converted to T for this field's
                // definition. Without a currency setting, null is converted instead.
                return DataObjectValueConverter.UnwrapValue<T>(_session.Settings.General.CurrencySetting?.CurrencyCode, field.Definition);
            }

            return retVal;
        }

        public void SetValue<T>(IFieldHandlerField field, T value)
        {
            _clearedExplicitly = String.IsNullOrEmpty(value as string);
            _wrappedFieldHandler.SetValue(field, value);
        }
    }
}
