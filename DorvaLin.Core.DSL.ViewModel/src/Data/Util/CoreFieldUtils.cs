/*
 * Provides extension helpers that write a field value only when the field's rights allow it, and
 * that make a set of fields read-only for a limited scope. MakeFieldsReadonly applies the
 * read-only state at once and returns a disposable. Disposing it restores the input states that
 * were changed. The fields must stay reachable by name on the same data object between the two
 * calls.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class CoreFieldUtils
    {
        /// <summary>
        ///     Sets the value of the field if the value is allowed to be set by the field rights
        /// </summary>
        /// <param name="value">The value to set, or null if the field value is to be set to null</param>
        public static void CheckRightAndSetValue<T>(this ICoreField coreField, T value)
        {
            // Any right below Full makes the call a silent no-op; no error or result tells the
            // caller the value was not written.
            if (coreField.Right < FieldRight.Full)
                return;

            // Strings longer than the definition's MaximumLength are cut to that length; with a
            // maximum of 5, "abcdefg" is stored as "abcde". Other types, null, and strings without
            // a limit pass through unchanged.
            if (value is string str && coreField.Definition.MaximumLength.HasValue && str.Length > coreField.Definition.MaximumLength.Value)
                coreField.SetValue(str.Substring(0, coreField.Definition.MaximumLength.Value));
            else
                coreField.SetValue(value);
        }

        public static IDisposable MakeFieldsReadonly(this ICoreDataObject coreDataObject, IEnumerable<FieldName> fieldNames)
        {
            TemporaryFieldStates temporaryFieldStates = new TemporaryFieldStates(coreDataObject, FieldInputState.ReadOnly, fieldNames);
            temporaryFieldStates.Apply();

            return temporaryFieldStates;
        }

        /// <summary>
        /// Records only fields whose state actually changed, so reverting leaves fields that
        /// already had the temporary state untouched.
        /// </summary>
        private class TemporaryFieldStates : IDisposable
        {
            private readonly ICoreDataObject _coreDataObject;
            private readonly FieldInputState _temporaryState;
            private readonly IEnumerable<FieldName> _fieldNames;
            private readonly List<(FieldName FieldName, FieldInputState State)> _previousStates = new List<(FieldName, FieldInputState)>();

            public TemporaryFieldStates(ICoreDataObject coreDataObject, FieldInputState temporaryState, IEnumerable<FieldName> fieldNames)
            {
                _coreDataObject = coreDataObject;
                _temporaryState = temporaryState;
                _fieldNames = fieldNames;
            }

            public void Apply()
            {
                // The field name sequence is enumerated here, so a lazily built sequence is
                // evaluated at Apply time.
                foreach (FieldName fieldName in _fieldNames)
                {
                    ICoreField coreField = _coreDataObject[fieldName];

                    FieldInputState previousState = coreField.InputState;
                    if (previousState != _temporaryState)
                    {
                        _previousStates.Add((fieldName, previousState));
                        coreField.InputState = _temporaryState;
                    }
                }
            }

            private void Revert()
            {
                // The list is not cleared, so a second Dispose writes the same previous states
                // again.
                foreach (var (fieldName, state) in _previousStates)
                    _coreDataObject[fieldName].InputState = state;
            }

            public void Dispose()
            {
                Revert();
            }
        }
    }
}
