/*
 * Field view model for a duration stored as a nullable double and edited in a popup dialog.
 * EditCommand calls StartEditDialog with the field title as caption. That method copies the
 * current duration as a TimeSpan into a form context and builds an internal custom form over it.
 * It then wraps the form in a popup with an OK button and a close button and shows it through the
 * window manager. Only OK writes the edited TimeSpan back; the Duration property then converts it
 * into Value. All conversions between the stored number and the TimeSpan go through
 * IDurationConverter, using the field definition.
 */
using System;
using System.Windows.Input;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Duration;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Duration;
using DorvaLinResourceStrings  = DorvaLin.Core.Base.Resource.Strings.Strings;
using Schema = LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class DurationFieldViewModel : FieldViewModel<double?>
    {
        private readonly IFormViewModelFactory _formViewModelFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Translates between the stored number and TimeSpan; the result depends on the field
        /// definition passed with each call.
        /// </summary>
        private readonly IDurationConverter _durationConverter;

        /// <inheritdoc />
        public ICommand EditCommand => new SimpleCommand(StartEditDialog);

        /// <inheritdoc />
        public DurationFieldViewModel(IFormViewModelFactory formViewModelFactory,
                                      IPopupViewModelFactory popupViewModelFactory,
                                      IWindowManager windowManager,
                                      IMainThreadDispatcher mainThreadDispatcher,
                                      IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                      IImageProviders imageProviders,
                                      IScriptEvaluatorFactory scriptEvaluatorFactory,
                                      IDurationConverter durationConverter)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _formViewModelFactory = formViewModelFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _durationConverter = durationConverter;
        }

        /// <summary>
        /// Parameterless overload for EditCommand; the caption is always the field title.
        /// </summary>
        private void StartEditDialog()
        {
            StartEditDialog(EditDialogCaption);
        }

        private string EditDialogCaption => Title;

        private Schema.FormatOption FormatOption => FieldDefinition.FormatOption.GetValueOrDefault();
        private bool IsDayPersonDay => FieldDefinition.IsDayPersonDay();

        private TimeSpan Duration
        {
            // A null value is read as 0, so an empty field opens the dialog with the converter's
            // TimeSpan for zero.
            get => _durationConverter.DurationToTimeSpan(Value ?? 0, FieldDefinition);
            // Assigning converts the TimeSpan back into a number, so a saved empty field becomes
            // non-null.
            set => Value = _durationConverter.TimeSpanToDuration(value, FieldDefinition);
        }

        private void StartEditDialog(TranslationProperty title)
        {
            // TimeSpan is a value type, so the context holds its own copy; edits in the dialog
            // leave Value untouched until Save runs.
            var formContext = new DurationEditStandaloneFormContext
            {
                Duration = Duration,
                FieldDefinition = FieldDefinition
            };

            // Creates the internal duration edit form with the context above; the dialog reads and
            // writes its duration through that context.
            IFormViewModel formViewModel = _formViewModelFactory.CreateCustomForm("dorvalin.internal", "dorvalin.internal.DurationEdit", null, formContext);

            // The positive button saves and then closes the popup; the close button closes without
            // saving, which discards the edit.
            var buttons = new DialogPopupButton[]
            {
                new DialogPopupActionButton(DorvaLinResourceStrings.DialogOkButtonText,
                                            DialogPopupButtonType.Positive,
                                            () => Save(formContext),
                                            PopupClosingStrategy.CloseAfterAction),
                new DialogPopupCloseButton()
            };

            PopupViewModel popupViewModel = _popupViewModelFactory.CreateFromForm(formViewModel, title, buttons);
            _windowManager.ShowPopup(popupViewModel);
        }
        
        private void Save(DurationEditStandaloneFormContext formContext)
        {
            // Goes through the Duration setter, so the TimeSpan is converted into the stored
            // number before it reaches Value.
            Duration = formContext.Duration;
        }
    }
}
