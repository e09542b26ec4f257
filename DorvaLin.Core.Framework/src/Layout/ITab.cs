/*
 * Describes a tab in a window: its current frame, navigation to targets, back and home with
 * matching capability flags, and the app's name, icon and color. It also has select and close
 * commands, selection and closability state, a baseline flag, a progress bar and the main form's
 * header content. It takes layout, reload and hide or show notices.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
	public interface ITab : IBaseViewModel, INotifyPropertyChanged
	{
		IFrame CurrentFrame { get; }

		void Navigate(NavigationRequest navigationRequest, LayoutInfo layoutInfo);

		/// <summary>
		/// Each navigation call has a flag before it that a caller can check first; each call takes
		/// the current LayoutInfo.
		/// </summary>
		bool CanNavigateBack { get; }
		void NavigateBack(LayoutInfo layoutInfo);
		bool CanNavigateToHome { get; }
		void NavigateToHome(LayoutInfo layoutInfo);

		IHeaderContent MainFormHeaderContent { get; }

		string AppName { get; }
		ICrossImage AppIcon { get; }
		Color AppColor { get; }

		ICommand SelectTabCommand { get; }
		ICommand CloseTabCommand { get; }

		bool IsSelected { get; }
		bool CanClose { get; }

		bool TabStripBaselineVisible { get; }

		IProgressBar ProgressBar { get; }

		void LayoutIfNeeded(LayoutInfo layoutInfo);

		Task ReloadAsync();

		void OnHidden();
		void OnShownAgain();
	}
}
