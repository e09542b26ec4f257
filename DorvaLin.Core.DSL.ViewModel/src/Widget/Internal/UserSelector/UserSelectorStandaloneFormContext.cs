using System;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector
{
    /// <summary>
    /// <see cref="IStandaloneFormContext"/> implementation for controling and updating elements in <see cref="DsrUserFormViewModel"/>.
    /// </summary>
    public class UserSelectorStandaloneFormContext : IStandaloneFormContext
    {
        /// <summary>
        /// Action which will be invoked after changing <see cref="SelectedUserName"/>.
        /// </summary>
        public Action<string> SelectionUserNameChangedAction { get; set; }

        /// <summary>
        /// Action which will be invoked after changing <see cref="UserSelectorStandaloneFormContext.Object"/>.
        /// </summary>
        public Action<IPermissionObject> SelectionObjectChangedAction { get; set; }

        /// <summary>
        /// To set the ObjectTypeName in the 'inner' <see cref="SuggestionWidgetViewModel{T}"/> instances.
        /// </summary>
        public ObjectTypeName ObjectTypeName { get; set; }

        /// <summary>
        /// To set the SourceFieldName in the 'inner' <see cref="SuggestionWidgetViewModel{T}"/> instances.
        /// </summary>
        public string SourceFieldName { get; set; }

        /// <summary>
        /// To set the SuggestionScript in the 'inner' <see cref="SuggestionWidgetViewModel{T}"/> instances.
        /// </summary>
        public ScriptProperty SuggestionScript { get; set; }

        /// <summary>
        /// Back-field for <see cref="SelectedUserName"/>.
        /// </summary>
        private string _selectedUserName;

        /// <summary>
        /// Back-field for <see cref="Object"/>.
        /// </summary>
        private IPermissionObject _object;

        /// <summary>
        /// To set the SelectedUserName in the 'inner' <see cref="SuggestionWidgetViewModel{T}"/> instances.
        /// </summary>
        public string SelectedUserName
        {
            get => _selectedUserName;
            set
            {
                // The callback runs on every set, even when the value does not change, and it
                // receives null if null is assigned.
                _selectedUserName = value;

                SelectionUserNameChangedAction?.Invoke(_selectedUserName);
            }
        }

        /// <summary>
        /// The selected permission object.
        /// </summary>
        public IPermissionObject Object
        {
            get => _object;
            set
            {
                // The same rule applies here: every assignment invokes
                // SelectionObjectChangedAction, if one is set, with the new value.
                _object = value;

                SelectionObjectChangedAction?.Invoke(_object);
            }
        }
    }
}
