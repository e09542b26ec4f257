/*
 * Creates each kind of cross-platform control through its own parameterless method, so callers
 * work only with the returned control interfaces. Only the renderable list is generic and takes
 * its item view model type.
 */
using DorvaLin.Core.Framework.Common.Controls.List;
using DorvaLin.Core.Framework.Common.Controls.Panel;
using DorvaLin.Core.Framework.Common.Controls.Standard;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Binding;

namespace DorvaLin.Core.Framework.Common.Controls
{
    public interface ICrossControlFactory
    {
        ICrossLabelControl CreateLabel();
        ICrossIconLabelControl CreateIconLabel();
        ICrossTextBlockControl CreateTextBlock();
        ICrossCaptionedTextBlockControl CreateCaptionedTextBlock();
        ICrossSearchBoxControl CreateSearchBox();
        ICrossAutoSizeListControl CreateAutoSizeList();
        /// <summary>
        /// TItem must derive from BaseViewModel, the same constraint
        /// ICrossRenderableListControl&lt;TItem&gt; places on its items.
        /// </summary>
        ICrossRenderableListControl<TItem> CreateRenderableList<TItem>() where TItem : BaseViewModel;
        ICrossHeaderControl CreateHeader();
        ICrossToolbarControl CreateToolbar();
        ICrossWebViewControl CreateWebView();
        ICrossMessageControl CreateMessage();
        /// <summary>
        /// The returned container is also a layoutable, auto-width-capable view with a replaceable
        /// layouter.
        /// </summary>
        ICrossLayoutableContainerControl CreateLayoutableContainer();
        ICrossTabSelectorControl CreateTabSelector();
        ICrossSpacerControl CreateSpacer();
        ICrossDropdownControl CreateDropdown();
        ICrossCheckboxControl CreateCheckbox();
    }
}
