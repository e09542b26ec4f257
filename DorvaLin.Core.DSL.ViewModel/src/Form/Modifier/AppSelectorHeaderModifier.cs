/*
 * Adjusts the app selection form after it is created. It sets the header title from the selector's
 * caption, and it can add a search field command to the toolbar. Each step needs the form id to
 * match and the header and root widget to be of the expected view model types. If any of these
 * does not hold, the form is not touched. The toolbar step also depends on the InAppSearchButton
 * feature being available.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier;

[FormModifier]
public class AppSelectorHeaderModifier : FormModifier
{
	/// <summary>
	/// Read on every form creation to decide whether the toolbar search command is added.
	/// </summary>
	private readonly IFeatureSet _featureSet;

	public AppSelectorHeaderModifier(IFeatureSet featureSet) : base()
	{
		_featureSet = featureSet;
	}

	public override void OnAfterFormCreated(IFormViewModel formViewModel)
	{
		// Get elements
		if (formViewModel.Definition?.Id != "smartdesign.appselection.Appselection")
			return;

		// A header or root widget of another type ends the method before any change, so neither
		// the caption nor the toolbar is modified.
		if (formViewModel.Header is not HeaderViewModel header)
			return;

		if (formViewModel.RootWidget is not AppSelectorViewModel appSelectorViewModel)
			return;

		// Change the caption of the title bar
		SetFormCaption(header, appSelectorViewModel);

		// Add the search field to the toolbar
		if (_featureSet.InAppSearchButton.IsAvailable)
		{
			SetupToolbarSearch(header);
		}
	}

	private void SetFormCaption(HeaderViewModel headerViewModel, AppSelectorViewModel appSelectorViewModel)
	{
		var caption = appSelectorViewModel.Caption;
		// A null or empty caption falls back to the localized AppSelectorTitle string; for
		// example, "" becomes Strings.AppSelectorTitle.
		if (string.IsNullOrEmpty(caption))
		{
			caption = Strings.AppSelectorTitle;
		}

		// If the header holds no title widget, the computed caption is discarded.
		var titleViewModel = ((IWidgetViewModel)headerViewModel).FindWidgetByType<TitleViewModel>();
		if (titleViewModel != null)
		{
			titleViewModel.Caption = caption;
		}
	}

	private void SetupToolbarSearch(HeaderViewModel headerViewModel)
	{
		// Add the search field command to the default toolbar actions
		if (headerViewModel is not DefaultHeaderViewModel defaultHeaderViewModel)
			return;

		var toolbar = defaultHeaderViewModel.ViewToolbar;
		if (toolbar == null)
			return;

		// Copies the current actions into a new list and appends the command, then assigns that
		// list. A null list is treated as empty, so null becomes [searchfield_placeholder] and [A,
		// B] becomes [A, B, searchfield_placeholder].
		toolbar.DefaultActions = new List<ActionProperty>(toolbar.DefaultActions ?? Enumerable.Empty<ActionProperty>()) { new CommandProperty("searchfield_placeholder") };
	}
}
