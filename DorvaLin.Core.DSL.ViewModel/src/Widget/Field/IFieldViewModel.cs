using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    /// <summary>
    /// Any Widget that

    /// A) Notes: Is notable to return a value via a Task (Navigation)
    /// B) It is better to model changes via PropertyChanged, Live Datetime, Dates 
    ///     - since we will be locked after first access
    ///         - data is the same 
    /// 
    /// Equality: Equatable on reference
    /// Null: not nullable
    /// 
    /// </summary>
    public interface IFieldViewModel : IWidgetViewModel, ICaptionedWidgetViewModel
    {
        /// <summary>
        /// The value of the field as text.
        /// </summary>
        string StringValue { get; }

        string Title { get; }

       

        ICrossImage Icon { get; }

        /// <summary>
        /// The input state of the field as defined by the data layer.
        /// </summary>
        Framework.Data.FieldInputState InputState { get; }

        /// <summary>
        /// Hint which on represents
        /// </summary>
        FieldState FieldState { get; }


        /// <summary>
        /// Tells whether the field holds a value.
        /// </summary>
        bool HasValue { get;  }

        /// <summary>
        /// Its a cached value ...
        /// If the fieldstate value changes we will get a
        /// PropertyChanged event
        /// </summary>

        Base.Resource.Color? ValueColor { get; }

        /// <summary>
        /// Maximum Two (2) buttons will be visible on the field ...    
        /// </summary>
        IReadOnlyList<FieldActionButtonViewModel> ActionButtons { get; }

        /// <summary>
        /// SublabelText, its color, its visibility and its icon are used together to show the line
        /// below the value.
        /// </summary>
        string SublabelText { get; }
        Base.Resource.Color SublabelTextColor { get; }
        bool IsSublabelVisible { get; }
        string SublabelIcon { get; }
    }

    /// <summary>
    /// A field whose value links to another data object.
    /// </summary>
    public interface ILinkFieldViewModel : IFieldViewModel
    {
        string FieldCaption { get; }

        
        ICoreDataObject DataObject { get; }
        Framework.Data.ValueType.ILinkValue Value { get; }
        System.Threading.Tasks.Task SetLinkTargetAsync(CoreDataObjectAsyncProvider provider);
        /// <summary>
        /// Lets the user pick the link target in a search form; disableCreation stops new objects
        /// being created there.
        /// </summary>
        System.Threading.Tasks.Task SetLinkTargetFromLinkSearchFormAsync(bool disableCreation = false);
       
    }

    /// <summary>
    /// A field that the user can edit directly through a value editor.
    /// </summary>
    public interface IFieldWithValueEditorViewModel : IFieldViewModel
    {
        /// <summary>
        /// Live binded
        /// </summary>
        ValueEditors.IFieldValueEditor ValueEditor { get; }

        /// <summary>
        /// Settable, so a dropdown can be attached after the field is created.
        /// </summary>
        Accessories.Dropdowns.IFieldDropdownViewModel Dropdown { get; set; }


        /// <summary>
        /// Run when editing starts; EditingFinishedCommand is run when it ends.
        /// </summary>
        System.Windows.Input.ICommand EditingStartedCommand { get;  }
        System.Windows.Input.ICommand EditingFinishedCommand { get; }

    }

    /// <summary>
    /// A field whose value can be tapped like a link.
    /// </summary>
    public interface IFieldWithHyperlinkValueViewModel : IFieldViewModel
    {
        /// <summary>
        /// Check Tappable before TapCommand is run.
        /// </summary>
        bool Tappable { get; }
        Framework.Common.Executable.IAsyncCommand TapCommand { get; }
    }
}
