/*
 * Implements the field view model contract for a standalone input that has no field definition:
 * its input state, field state, sublabel, icon and value color are fixed, and only the value,
 * title, visibility and caption visibility vary. When the subclass allows removal, the constructor
 * adds a clear button that starts hidden and whose action is the subclass's RemoveValue. Setting
 * Value and gaining or losing focus through the editing commands both ask the subclass to
 * recompute that button's visibility. In the shown subclasses, the button therefore shows only
 * while the input is focused and holds a value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public abstract class LoginInputViewModel<T> : WidgetViewModel, IFieldViewModel<T>
    {
        private bool _visibility = true;
        private bool _isCaptionVisible = true;
        private string _title;
        private readonly bool _isValueRemoveCapable;

        private T _value;
        private bool _isInFocus;

        /// <summary>
        /// Convert.ToString turns a null value into an empty string.
        /// </summary>
        public string StringValue => Convert.ToString(Value);
        public string Title => _title;

        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The clear button is updated before the change notifications, so listeners
                // already see its new visibility.
                _value = value;
                ChangeRemoveButtonIfNeeded();
                OnPropertyChanged("Value");
                OnPropertyChanged("StringValue");
            }
        }
        /// <summary>
        /// Subclasses can narrow this rule, as the string variant does by treating an empty string
        /// as no value.
        /// </summary>
        public virtual bool HasValue => Value != null;

        protected abstract void RemoveValue();
        protected abstract void HandleRemoveButtonVisibility();
        protected FieldActionButtonViewModel RemoveContentButton { get; set; }

        /// <summary>
        /// Skips the subclass hook when no clear button was created, since the hook sets that
        /// button's visibility.
        /// </summary>
        private void ChangeRemoveButtonIfNeeded()
        {
            if (RemoveContentButton == null)
            {
                return;
            }

            HandleRemoveButtonVisibility();
        }

        public bool Visibility
        {
            get { return this._visibility; }
            set
            {
                this._visibility = value;
                OnPropertyChanged(nameof(this.Visibility));
            }
        }

        public bool IsCaptionVisible
        {
            get { return this._isCaptionVisible; }
            set
            {
                this._isCaptionVisible = value;
                OnPropertyChanged(nameof(this.IsCaptionVisible));
            }
        }

        protected bool IsInFocus
        {
            get { return _isInFocus; }
            set
            {
                _isInFocus = value;
                HandleRemoveButtonVisibility();
            }
        }

        public FieldInputState InputState => FieldInputState.Editable;
        public FieldState FieldState => FieldState.Default;
        public Color SublabelTextColor => Colors.FieldWidgetCaption;
        public bool IsSublabelVisible => false;
        public string SublabelText => string.Empty;
        public string SublabelIcon => string.Empty;
        public IList<FieldActionButtonViewModel> ActionButtons { get; } = new List<FieldActionButtonViewModel>();
        /// <summary>
        /// Wraps the same list on every read, so buttons added later still appear through the
        /// read-only view.
        /// </summary>
        IReadOnlyList<FieldActionButtonViewModel> IFieldViewModel.ActionButtons => new ReadOnlyCollection<FieldActionButtonViewModel>(ActionButtons);
        public ICrossImage Icon => null;
        public Color? ValueColor => null;
        public ICommand EditingStartedCommand => new SimpleCommand(HandleFocusGained);
        public ICommand EditingFinishedCommand => new SimpleCommand(HandleFocusLost);

        protected override string LocalAccessibilityId { get; }
        

        public LoginInputViewModel(string title, bool isValueRemoveCapable, string accessibilityId)
        {
            _title = title;
            _isValueRemoveCapable = isValueRemoveCapable;
            LocalAccessibilityId = accessibilityId;

            AddActionButton();
        }

        private void AddActionButton()
        {
            if (!_isValueRemoveCapable)
            {
                return;
            }

            // Starts hidden but enabled, so its visibility alone decides whether it can be used.
            RemoveContentButton = new FieldActionButtonViewModel("field_clear_button",
                RemoveValue, ActionButtonType.AboveTheLine) {Visibility = false, Enabled = true};

            ActionButtons.Add(RemoveContentButton);
        }

        private void HandleFocusGained()
        {
            IsInFocus = true;
        }

        private void HandleFocusLost()
        {
            IsInFocus = false;
        }

        string IWidgetViewModel.AccessibilityId => base.AccessibilityId;
    }
}
