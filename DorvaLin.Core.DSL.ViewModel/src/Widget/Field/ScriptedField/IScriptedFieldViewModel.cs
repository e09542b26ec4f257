/*
 * Declares a bindable, captioned widget view model with visibility that exposes a read-only title
 * and value as strings.
 */
using System.ComponentModel;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
    public interface IScriptedFieldViewModel : IWidgetViewModel, IViewModelWithVisibility, INotifyPropertyChanged,
        ICaptionedWidgetViewModel
    {
        string Title { get; }

        string Value { get; }
    }
}
