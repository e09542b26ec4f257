using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary
{
    /// <summary>
    /// Interface for the headline view.
    /// </summary>
    public interface IHeadlineViewModel : IWidgetViewModel
	{
		/// <summary>
		/// The main title of the headline.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// The sub title of the headline.
		/// </summary>
		string SubTitle { get; }

		/// <summary>
		/// All badges.
		/// </summary>
		IEnumerable<IBadgeViewModel> Badges { get; }
	}
}
