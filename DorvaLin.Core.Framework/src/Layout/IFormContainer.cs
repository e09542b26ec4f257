/*
 * Describes the container that holds one form in a frame column. It exposes readiness, visibility,
 * header visibility, ratio, scrolling, requested size, background color and a settable progress
 * bar. It also carries the source navigation flags and an awaitable load step for forms marked to
 * load while hidden.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Popup;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IFormContainer : IBaseViewModel, INotifyPropertyChanged
	{
		bool Ready { get; }
		IFormViewModel Form { get; }
		bool Visible { get; }
		bool HeaderVisible { get; }
		float Ratio { get; }
		bool ScrollerEnabled { get; }
		CrossSizeRequest RequestedSize { get; }
		Color? BackgroundColor { get; }
		IProgressBar ProgressBar { get; set; }

		Navigation.NavigationFlags SourceNavigationFlags { get; }
		bool ShouldLoadWhenHidden { get; }
		Task LoadIfNeededAsync();
	}
}
