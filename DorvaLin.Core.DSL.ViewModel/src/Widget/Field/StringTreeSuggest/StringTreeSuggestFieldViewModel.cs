/*
 * A string field whose value is edited through a popup that hosts a StringTreeSuggestViewModel.
 * The popup opens from OnClickCommand or, when the form is in edit mode at Initialize, from an
 * above-the-line action button. The popup's OK button runs the content's AcceptCommand, and a
 * close button dismisses it.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Scripting.Evaluators;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest
{
    public class StringTreeSuggestFieldViewModel : FieldViewModel<string>
    {
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;

        /// <summary>
        /// Creates a new command object on each read.
        /// </summary>
        public ICommand OnClickCommand { get { return new SimpleCommand(OpenStringTreeSuggestPopup); } }

        protected override bool IsEmptyValue(string value)
        {
            // Null or an empty string counts as empty, on top of the base check.
            return base.IsEmptyValue(value) || string.IsNullOrEmpty(value);
        }

        public StringTreeSuggestFieldViewModel(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory) : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
        }
        public override void Initialize()
        {
            base.Initialize();

            // The button is added only when Mode is Edit at the moment Initialize runs;
            // OnClickCommand is not limited this way.
            if (Mode == FormState.Edit)
            {
                AddActionButton(new ActionButton.FieldActionButtonViewModel("command_edit", OpenStringTreeSuggestPopup, ActionButton.ActionButtonType.AboveTheLine));
            }
        }

        private void OpenStringTreeSuggestPopup()
        {
            // A fresh content view model is built for each opening and is given the owner form,
            // the field definition and this field itself.
            var popupContentViewModel = new StringTreeSuggestViewModel(MainThreadDispatcher, _windowManager, ScriptEvaluatorFactory, OwnerForm, FieldDefinition, this);

            // The popup title is the field's caption, and the positive OK button is bound to the
            // content's AcceptCommand.
            var popup = _popupViewModelFactory.CreateFromWidget(popupContentViewModel, null, GetFieldCaption(), new List<DialogPopupButton>{new DialogPopupCommandButton(Strings.DialogOkButtonText, DialogPopupButtonType.Positive, popupContentViewModel.AcceptCommand), new DialogPopupCloseButton()});

            _windowManager.ShowPopup(popup);
        }
    }
}
