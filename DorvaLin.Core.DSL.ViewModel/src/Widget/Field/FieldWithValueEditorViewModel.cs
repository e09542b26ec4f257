/*
 * Base for field view models that edit their value through a separate value editor, optionally
 * with a dropdown. Initialize creates the editor, ApplyContext subscribes to its empty-state event
 * and OnUnload removes that handler. The editing commands start and finish an edit, and finishing
 * writes a new value to the field or refreshes the editor. The dropdown is attached only when
 * field, dropdown and editor are all present. It is detached when the field detaches or when the
 * dropdown is replaced.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    using Model;

    public abstract class FieldWithValueEditorViewModel<TValue> : FieldViewModel<TValue>, IFieldWithValueEditorViewModel
    {
        private IFieldValueEditor<TValue>? _valueEditor;
        private IFieldDropdownViewModel? _dropdown;

        public IFieldValueEditor? ValueEditor => _valueEditor;

        public IFieldDropdownViewModel? Dropdown
        {
            get => _dropdown;
            // The same instance is ignored, and the old dropdown is detached before it is swapped.
            // If the field or editor is not there yet, AttachDropdown does nothing and
            // OnFieldAttached attaches it later.
            set
            {
                if (_dropdown == value)
                {
                    return;
                }

                _dropdown?.Detach();

                _dropdown = value;
                AttachDropdown();

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Each read of these properties builds a new SimpleCommand.
        /// </summary>
        public ICommand EditingStartedCommand => new SimpleCommand(OnEditingStarted);
        public ICommand EditingFinishedCommand => new SimpleCommand(OnEditingFinished);

        protected abstract IFieldValueEditor<TValue> CreateValueEditor();

        /// <summary>
        /// While the editor is editing and its edit value has changed, emptiness follows that edit
        /// value. Otherwise, including when there is no editor, the base check on the stored value
        /// applies.
        /// </summary>
        protected sealed override bool ValueIsEmpty => _valueEditor switch
        {
            { IsEditing: true, IsEditingValueChanged: true } => (_valueEditor as IFieldValueEditor).IsEditingValueEmpty,
            _ => base.ValueIsEmpty
        };

        /// <summary>
        /// Validation refresh is held back while the editor reports an edit in progress.
        /// </summary>
        protected override bool CanRefreshValidationState => !(_valueEditor as IFieldValueEditor).IsEditing;

        protected FieldWithValueEditorViewModel
        (
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory
        )
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            // Until Initialize runs, the editor is null, so the commands do nothing and no
            // dropdown can attach.
            _valueEditor = CreateValueEditor();
        }

        public override Task ApplyContext(IContext context)
        {
            if (_valueEditor != null)
            {
                _valueEditor.EditingValueEmptyChanged += OnEditingValueEmptyChanged;
            }

            return base.ApplyContext(context);
        }

        protected override void OnFieldAttached()
        {
            base.OnFieldAttached();

            AttachDropdown();
        }

        protected override void OnFieldDetaching()
        {
            _dropdown?.Detach();
            _dropdown = null;

            base.OnFieldDetaching();
        }

        private void OnEditingStarted()
        {
            _valueEditor?.StartEditing();
        }

        private void OnEditingFinished()
        {
            if (_valueEditor == null)
            {
                return;
            }

            // HasValue is captured before finishing, so that a change can be announced when no new
            // value is written.
            var hasValue = HasValue;

            var result = _valueEditor.FinishEditing();
            // A new value goes to the field. If only the editing state changed, the editor is
            // refreshed and HasValue is raised only when it differs.
            if (result.HasNewValue)
            {
                Field?.SetValue(result.NewValue!);
            }
            else if (result.EditingChanged)
            {
                _valueEditor?.TriggerValueChanged();

                if (HasValue != hasValue) this.OnPropertyChanged(nameof(HasValue));
            }
        }

        private void OnEditingValueEmptyChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(HasValue));
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();

            // Keeps the editor's shown value in step with each field value change.
            _valueEditor?.TriggerValueChanged();
        }

        private void AttachDropdown()
        {
            if ((Field != null) && (_dropdown != null) && (ValueEditor != null))
            {
                // DataObject is asserted non-null here; the progress tracker is optional because
                // OwnerForm may be null.
                _dropdown.Attach(DataObject!, Field, ValueEditor, OwnerForm?.ProgressTracker);
            }
        }

        public override void OnUnload()
        {
            if (_valueEditor != null)
            {
                _valueEditor.EditingValueEmptyChanged -= OnEditingValueEmptyChanged;
            }

            base.OnUnload();
        }
    }
}
