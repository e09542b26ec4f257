/*
 * Search box exposing the search term, placeholder, icon switch and a search-as-you-type flag.
 * Searching runs through a typed ICommand<string> and clearing through a plain ICommand. A text
 * range editor listener and a suggestions object can also be attached.
 */
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;

namespace DorvaLin.Core.Framework.Common.Controls.Text
{
    public interface ICrossSearchBoxControl : ICrossControl
    {
        string SearchTerm { get; set; }

        string Placeholder { get; set; }
        bool SearchIconVisible { get; set; }

        bool SearchAsYouType { get; set; }

        /// <summary>
        /// Typed on string, so the search term can be handed to the command directly as its
        /// parameter.
        /// </summary>
        ICommand<string> ExecuteSearchCommand { get; set; }

        System.Windows.Input.ICommand ClearSearchCommand { get; set; }

        ITextRangeEditorEventListener RangeEventListener { get; set; }

        CrossTextControlSuggestions Suggestions { get; set; }
    }
}
