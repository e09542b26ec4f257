/*
 * Shared base for buttons beside a link field. OnFieldAttached caches the field and its link value
 * and keeps the button visible only while the field is empty. SetLinkAsync writes a target into
 * that link, and OnUnload releases the listener and both references.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton.Handler {
    public abstract class LinkFieldActionButtonViewModelBase : FieldActionButtonViewModel {
        private ICoreField _coreField;
        private ILinkValue _linkValue;
        private IDisposable _listener;

        protected ICoreLinkDefinition LinkDefinition => _linkValue?.LinkDefinition;
        /// <summary>
        /// False before attach, after unload, or when the field carries no ILinkValue; subclasses
        /// check it before acting.
        /// </summary>
        protected bool IsValidLinkField => _linkValue != null;
        protected string LinkFieldCaption => _coreField?.Caption;

        protected LinkFieldActionButtonViewModelBase(string icon) : base(icon, ActionButtonType.NextToTheLine) {
        }

        public override void OnFieldAttached(IFieldViewModel fieldViewModel, ICoreField coreField) {
            _coreField = coreField;
            _linkValue = coreField.GetValue<ILinkValue>();

            // Disposes the listener from an earlier attach before a new field replaces it; for a
            // non-link field it also leaves the button's visibility untouched.
            _listener?.Dispose();
            if (_linkValue == null) {
                return;
            }

            // Visible only while the field has no value, kept in step with every later HasValue
            // change.
            Visibility = !fieldViewModel.HasValue;
            _listener = Framework.Common.Binding.PropertyListener.Create<IFieldViewModel, bool>(fieldViewModel, viewModel => viewModel.HasValue, (newHasValue) => {
                Visibility = !newHasValue;
            });
        }

        protected async Task SetLinkAsync(ICoreDataObject coreDataObject) {
            // No-op before attach, after unload, or for a field without a link value.
            if (_linkValue == null) {
                return;
            }
            await _linkValue.SetLinkTargetAsync(coreDataObject);
        }

        public override void OnUnload() {
            _listener?.Dispose();
            _listener = null;

            _linkValue = null;
            _coreField = null;
            base.OnUnload();
        }
    }
}
