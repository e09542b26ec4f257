using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Controls.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Editor
{
	public partial class ExternalPermissionsEditorPage
	{
		private ICrossHeaderControl _header;

		/// <summary>
		/// The page header: the section's title, cancel on the left (closes without changes), applying the
		/// edits on the right (ApplyChanges closes the page once the editor data commits), and the page's
		/// progress bar (kept current by OnProgressBarChanged).
		/// </summary>
		private ICrossHeaderControl CreateHeader()
		{
			_header = _crossControlFactory.CreateHeader();
			_header.Title = _title ?? string.Empty;
			_header.LeftActions = new ICrossHeaderActionItem[] { new StandardHeaderTextActionItem(Strings.CancelButtonCaption, RequestClose) };
			_header.RightActions = new ICrossHeaderActionItem[] { new StandardHeaderDefaultActionItem(Strings.DoneButtonCaption, ApplyChanges) };
			_header.ProgressBar = ProgressBar;

			return _header;
		}

		protected override void OnProgressBarChanged()
		{
			if (_header != null)
			{
				_header.ProgressBar = ProgressBar;
			}

			base.OnProgressBarChanged();
		}
	}
}
