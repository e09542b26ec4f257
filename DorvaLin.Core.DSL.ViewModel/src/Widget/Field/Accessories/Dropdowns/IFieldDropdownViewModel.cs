/*
 * Declares a bindable dropdown tied to one field of a data object, exposing visibility, items and
 * an async selection command; Attach binds it to the object, field and value editor, and Detach
 * releases that binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ValueEditors;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.Accessories.Dropdowns
{
    public interface IFieldDropdownViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        bool Visible { get; }

        IReadOnlyList<ICrossListItem> Items { get; }

        IAsyncCommand<ICrossListItem> ItemSelectedCommand { get; }

        /// <summary>
        /// The progress tracker is optional and defaults to null.
        /// </summary>
        void Attach(
            ICoreDataObject coreDataObject,
            ICoreField coreField,
            IFieldValueEditor fieldValueEditor,
            IProgressTracker progressTracker = null);

        void Detach();
    }
}
