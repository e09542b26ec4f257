/*
 * After a form is created, sets the header title of the smartdesign.appselection.Appselection form
 * to its root AppSelectorViewModel's caption, or to Strings.AppSelectorTitle when that caption is
 * null or empty; other forms, and forms without a header, are left as they are.
 */
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	[FormModifier]
	public class AppSelectorTitleModifier : FormModifier
	{
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			if (formViewModel.Definition?.Id != "smartdesign.appselection.Appselection" || formViewModel.Header == null)
			{
				return;
			}

			var title = (formViewModel.RootWidget as AppSelectorViewModel)?.Caption;
			if (string.IsNullOrEmpty(title))
			{
				title = Strings.AppSelectorTitle;
			}

			var titleViewModel = formViewModel.Header?.FindWidgetByType<TitleViewModel>();
			if (titleViewModel != null)
			{
				titleViewModel.Caption = title;
			}
		}
	}
}
