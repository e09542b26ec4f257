/*
 * Picks the view type for a dossier list: ListView when the view model is a dossier list form,
 * EmbeddedListView otherwise, and null when it is not a DossierListViewModel.
 */
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.List.DossierList;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List
{
	[WidgetViewTypeSelector(typeof(DossierListViewModel), FormState.Read, FormStyle.Default)]
	public class DossierListViewTypeSelector : IWidgetViewTypeSelector
	{
		public Type SelectViewType(WidgetViewModel widgetViewModel)
		{
			var viewModel = widgetViewModel as DossierListViewModel;
			if (viewModel == null)
			{
				return null;
			}

			return viewModel.IsDossierListForm ? typeof(ListView) : typeof(EmbeddedListView);
		}
	}
}
