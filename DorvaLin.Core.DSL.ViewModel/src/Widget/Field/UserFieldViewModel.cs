/*
 * View model for a field that holds a user value; in edit mode, the user picks someone from a
 * popup dialog. When the field is attached and its definition has suggestions, the view model
 * keeps a copy of the value built with those scripted suggestions, and Value returns that copy
 * instead of the base value until the field detaches. Both the action button added in Initialize
 * and OpenSelectorDialogCommand run ShowUserSelectorAsync. That method loads the possible users,
 * builds a selector widget through the app construct factory and shows it in a dialog with close
 * and remove buttons. A chosen user or a removal goes back into the value through Set and Clear.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class UserFieldViewModel : FieldViewModel<IUserValue>
    {
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly ICustomPopupFactory _customPopupFactory;
        /// <summary>
        /// Set only in OnFieldAttached and reset to null in OnFieldDetaching; while it is non-null,
        /// it takes the place of base.Value in the getter.
        /// </summary>
        private IUserValue _customUserValue;

        public override IUserValue Value
        {
            get
            {
                return _customUserValue ?? base.Value;
            }
            set
            {
                // Writes go only to the base value, so while a suggestions copy exists the getter
                // keeps returning that copy rather than what was just assigned.
                base.Value = value;
            }
        }

        protected override bool VisibleInEditMode
        {
            get
            {
                // The field is hidden in edit mode only when there is no user value object at all,
                // not when the object holds no user.
                return Value != null;
            }
        }

        protected override bool IsEmptyValue(IUserValue value)
        {
            // Counts as empty when the base check says so or the value object reports that it
            // holds no user.
            return base.IsEmptyValue(value) || !value.HasValue;
        }

        public IAsyncCommand OpenSelectorDialogCommand
        {
            get { return new AsyncCommand(ShowUserSelectorAsync); }
        }

        public UserFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory, IAppConstructFactory appConstructFactory, 
            ICustomPopupFactory customPopupFactory)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _appConstructFactory = appConstructFactory;
            _customPopupFactory = customPopupFactory;
        }

        public override void Initialize()
        {
            base.Initialize();

            if (Mode == FormState.Edit)
            {
                // The dropdown button is added only if the form is already in edit mode when
                // Initialize runs.
                AddActionButton(new FieldActionButtonViewModel("icon_dropdown_blue", ShowUserSelectorAsync, ActionButtonType.AboveTheLine));
            }
        }

        protected override void OnFieldAttached()
        {
            base.OnFieldAttached();

            // The suggestions copy is made only when both a value and a suggestions definition
            // exist; otherwise Value falls through to base.Value.
            if (Value != null && Definition.Suggestions != null)
            {
                _customUserValue = Value.WithScriptedSuggestions(Definition.Suggestions);
            }
        }

        protected override void OnFieldDetaching()
        {
            // Dropping the copy before base detaching means Value reads base.Value again from this
            // point on.
            _customUserValue = null;

            base.OnFieldDetaching();
        }
        
        private async Task ShowUserSelectorAsync()
        {
            // This guard matters for OpenSelectorDialogCommand, which is exposed whatever the form
            // mode, unlike the action button.
            if (Mode != FormState.Edit || Value == null)
            {
                return;
            }

            var possibleUsers = await Value.GetPossibleUsersAsync();

            // With no possible users, no dialog appears and the command just completes.
            if (possibleUsers.Any())
            {
                // Passes the current user's id, or null when none is selected, and Set as the
                // callback that receives the chosen user id.
                var selectorParameters = new UserSelectorViewModel.UserSelectorParameters(DataObject.ObjectType, Field.FieldName, 
                    possibleUsers.Select(user => user.Id), Value.User?.Id, Set);

                var dialogContent = new UserFieldSelectorFormContent(
                    _appConstructFactory.Create<WidgetViewModel, UserSelectorViewModel, UserSelectorViewModel.UserSelectorParameters>(selectorParameters));

                // The dialog offers two buttons: one closes it, and the remove button clears the
                // value after the popup has closed.
                _customPopupFactory.CreateDialogPopup(dialogContent, Title, new DialogPopupButton[] 
                {
                    new DialogPopupCloseButton(Strings.DialogClose),
                    new DialogPopupActionButton(Strings.DialogRemoveButtonText, DialogPopupButtonType.Neutral, Clear, PopupClosingStrategy.CloseBeforeAction)
                }).Show();
            }
        }

        private void Set(int userId)
        {
            // SetAsync's task is not awaited, so Set returns before the new user is stored.
            Value?.SetAsync(userId);
        }

        private void Clear()
        {
            Value?.Clear();
        }

        /// <summary>
        /// Minimal dialog content that makes the selector widget the form's root and does nothing
        /// on creation or unloading.
        /// </summary>
        private class UserFieldSelectorFormContent : ICustomFormContent
        {
            private readonly WidgetViewModel _userSelectorViewModel;

            public UserFieldSelectorFormContent(WidgetViewModel userSelectorViewModel)
            {
                _userSelectorViewModel = userSelectorViewModel;
            }

            public void Configure(ICustomFormConfigurator configurator)
            {
                configurator.WithRootWidget(() => configurator.AddWidget(_userSelectorViewModel));
            }

            public void OnFormCreated(ICustomForm customForm)
            {
            }

            public void OnFormUnloading()
            {
            }
        }
    }
}
