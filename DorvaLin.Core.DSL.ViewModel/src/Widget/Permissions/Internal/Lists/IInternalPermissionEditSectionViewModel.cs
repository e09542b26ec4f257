/*
 * Layers three view model contracts for internal permissions, each extending the last. A widget
 * list exposes its item view models. An editable list adds a change-permissions button with
 * visibility, icon, caption and command. A section adds a caption, an item-selected command that
 * receives the chosen item, and a state setter.
 */
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Items;
using DorvaLin.Core.Framework.Common.Executable;
using System.Collections.Generic;
using System.Windows.Input;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.App;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Selector;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Data.Permission.Level;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.Internal.Lists
{
    public interface IInternalPermissionListViewModel : IWidgetViewModel
    {
        IReadOnlyList<IInternalPermissionItemViewModel> Items { get; }
    }

    public interface IInternalPermissionEditListViewModel : IInternalPermissionListViewModel
    {
        bool ChangePermissionsButtonVisible { get; }
        string ChangePermissionsButtonIcon { get; }
        TranslationProperty ChangePermissionsButtonCaption { get; }
        ICommand ChangePermissionsCommand { get; }
    }

    public interface IInternalPermissionEditSectionViewModel : IInternalPermissionEditListViewModel
    {
        TranslationProperty Caption { get; }
        ICommand<IInternalPermissionItemViewModel> ItemSelected { get; }

        /// <summary>
        /// Applies forced visibility, read-only and disabled flags together in one call rather than
        /// through three separate setters.
        /// </summary>
        void SetState(bool forceVisible, bool readOnly, bool disabled);
    }
}
