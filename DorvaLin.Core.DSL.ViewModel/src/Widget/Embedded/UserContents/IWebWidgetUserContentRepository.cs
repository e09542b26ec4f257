/*
 * Looks up the user contents belonging to a web widget, by widget id.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded.UserContents
{
    public interface IWebWidgetUserContentRepository
    {
        IEnumerable<IWebUserContent> GetUserContents(string webWidgetId);
    }
}
