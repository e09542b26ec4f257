/*
 * Describes a frame that lays out forms in columns, with a main column, per-column ratios,
 * separator visibilities and a form container per column index or form id. It carries its app id,
 * source intent and flags, a progress tracker and the main form's header content. It receives
 * navigation requests, layout passes, display class changes and hide or show notices.
 */
using System;
using System.ComponentModel;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.History;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.Framework.Layout
{
	public interface IFrame : IBaseViewModel, INotifyPropertyChanged
	{
		int ColumnCount { get; }
		int MainColumn { get; }
		/// <summary>
		/// Arrays that, like GetFormContainer and GetForm, are indexed by column.
		/// </summary>
		float[] EffectiveColumnRatios { get; }
		bool[] SeparatorVisibilities { get; }

		IFormContainer GetFormContainer(int columnIndex);
		IFormContainer GetFormContainerByFormId(string id);

		NavigationDirection DirectionHint { get; set; }

		bool NeedsRatioRecalculation { get; set; }

		IHeaderContent MainFormHeaderContent { get; }

		string AppId { get; }

		IProgressTracker ProgressTracker { get; }

		NavigationFlags SourceNavigationFlags { get; }
		IntentDefinition SourceIntent { get; }

		void LayoutIfNeeded(LayoutInfo layoutInfo);

		System.Threading.Tasks.Task ReloadAsync();

		void OnHidden();
		void OnShownAgain();

		/// <summary>
		/// The predicate gets the main form and returns whether it matches; the purge calls on tabs
		/// and windows take the same shape.
		/// </summary>
		bool MainFormMatchesCondition(Func<IFormViewModel, bool> mainFormPurgeCondition);

		/// <summary>
		/// formsKeptFromPreviousFrame defaults to null, so callers may pass no forms to carry over.
		/// </summary>
		void Navigate(NavigationRequest navigationRequest, LayoutInfo layoutInfo, IFormViewModel[] formsKeptFromPreviousFrame = null);

		IFormViewModel GetForm(int i);

		void DisplayClassChanged(DisplayClass previousDisplayClass, DisplayClass layoutInfoDisplayClass);
	}
}
