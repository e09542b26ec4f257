/*
 * Declares an external permission editor tab with a title, control creation and unloading.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Controls;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor.Tabs
{
    public interface IExternalPermissionEditorTab
    {
        string Title { get; }

        IEnumerable<ICrossControl> CreateControls();

        void Unload();
    }
}
