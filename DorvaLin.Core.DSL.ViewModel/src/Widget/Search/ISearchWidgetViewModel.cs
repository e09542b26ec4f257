/*
 * Two widget contracts. A search field holds a term, async execute and clear commands, an
 * active-search flag announced through ActiveSearchChanged, and text-editing hooks. A searchable
 * widget owns such a field and controls whether it is available, shown and focused.
 */
using System;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Text;
using DorvaLin.Core.Framework.Common.Text.RangeEditing;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.List;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search
{
    public interface ISearchWidgetViewModel : IWidgetViewModel
    {
        string SearchTerm { get; set; }
        bool HasActiveSearch { get; }

        event EventHandler ActiveSearchChanged;

        /// <summary>
        /// Takes the term as its argument, so a search can run on a string other than the current
        /// SearchTerm.
        /// </summary>
        IAsyncCommand<string> ExecuteSearchCommand { get; }
        IAsyncCommand ClearSearchCommand { get; }
        bool SearchAsYouType { get; }
        string Placeholder { get; }
        ITextRangeEditorEventListener RangeEventListener { get; }
        CrossTextControlSuggestions Suggestions { get; }
    }

    public interface ISearchableWidgetViewModel : IWidgetViewModel
    {
        bool SearchAvailable { get; }
        string SearchCommandTitle { get; }
        ISearchWidgetViewModel SearchField { get; }
        bool SearchFieldVisibleByDefault { get; }
        bool SearchFieldVisible { get; set; }
        bool SearchFieldFocused { get; set; }
        void OnExternalSearchAttached();
    }
}
