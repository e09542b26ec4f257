using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls.Header;

namespace DorvaLin.Core.DSL.ViewModel.Features.TextProcessing.PlainTextEditor
{
    public partial class PlainTextEditorPage
    {
        /// <summary>
        /// The page header: the title, cancel on the left, saving the edited text on the right, and
        /// the page's progress bar (kept current by OnProgressBarChanged).
        /// </summary>
        private ICrossHeaderControl CreateHeaderControl()
        {
            _header = _crossControlFactory.CreateHeader();
            _header.Title = _title ?? string.Empty;
            _header.LeftActions = new ICrossHeaderActionItem[] { new StandardHeaderTextActionItem(Strings.CancelButtonCaption, action: Handle_Cancel) };
            _header.RightActions = new ICrossHeaderActionItem[] { new StandardHeaderDefaultActionItem(Strings.DoneButtonCaption, action: SaveContent) };
            _header.ProgressBar = ProgressBar;

            return _header;
        }
    }
}
