/*
 * Search box control contract: a settable term that raises SearchTermChanged, placeholder text,
 * search icon visibility, and a string command that runs the search.
 */
using System;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Core.Framework.Common.Controls.Search {
    public interface ICrossSearchBoxControl : ICrossControl {
        ICommand<string> ExecuteSearchCommand { get; set; }
        event EventHandler SearchTermChanged;
        string SearchTerm { get; set; }
        string Placeholder { get; set; }
        bool SearchIconVisible { get; set; }
    }
}
