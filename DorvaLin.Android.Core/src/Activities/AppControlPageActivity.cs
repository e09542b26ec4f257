/*
 * Shows an ICrossAppControlPage taken from the binding context's data context, and finishes at
 * once if that context is not such a page. Setup colours the status and navigation bars, loads the
 * host layout, and passes CreateControls to ControlFactory.ExecuteForActivity. CreateControls adds
 * each View the page creates to a stacked container. On resume the page is told it is shown, and
 * after the enter animation its default control gets focus. When the activity finishes, the
 * keyboard is hidden in OnPause and the page and container are released in OnStop.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Controls;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.CrossApp.Core.Pages;
using DorvaLin.Core.Base.Resource;

// ReSharper disable once CheckNamespace

namespace DorvaLin.Android.Core.Activities
{
	[Activity(Exported = false,
		WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Navigation | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize | ConfigChanges.Orientation | ConfigChanges.ScreenLayout)]
	public class AppControlPageActivity : PageActivityBase
	{
		private ICrossAppControlPage _page;
		private StackPanelControl _elementContainer;

		protected override void Setup()
		{
			// Setup runs only after a data context exists, but that context can be any type, so a
			// non-page ends the activity here.
			if (!((BindingContext as Cirrious.CrossCore.Core.IMvxDataConsumer)?.DataContext is ICrossAppControlPage page))
			{
				Finish();
				return;
			}

			_page = page;

			SetStatusBarColor(Colors.AppControlPageBackgroundColor.ToAndroidColor(), true);
			SetNavigationBarColor(Colors.AppControlPageBackgroundColor.ToAndroidColor(), true);

			SetContentView(Resource.Layout.Activity_AppControlPageHost);
			_elementContainer = FindViewById<StackPanelControl>(Resource.Id.appControlItemContainer);

			ControlFactory.ExecuteForActivity(this, CreateControls);
		}

		private void CreateControls()
		{
			var controlList = _page.CreateContent();
			foreach (var control in controlList)
			{
				// Items that are not Android Views are skipped without notice.
				if (control is View view)
					_elementContainer.AddView(view);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			_page?.OnShown();
		}

		public override void OnEnterAnimationComplete()
		{
			base.OnEnterAnimationComplete();
			// _page is null after a finishing OnStop, so the null check covers late callbacks.
			if (_page?.DefaultFocusedControl is View focusedView)
			{
				focusedView.RequestFocus();
				// RequestFocus can fail or move focus to a descendant, so the keyboard is shown
				// for whichever view really holds focus.
				var currentFocusedView = Window?.CurrentFocus;
				currentFocusedView?.ShowKeyboard();
			}
		}

		protected override void OnPause()
		{
			// _elementContainer stays null when Setup returned early, so there is no window token
			// to use.
			if (IsFinishing && _elementContainer != null)
			{
				this.HideKeyboardOnWindow(_elementContainer.WindowToken);
			}

			base.OnPause();
		}

		protected override void OnStop()
		{
			if (IsFinishing)
			{
				_page = null;
				_elementContainer = null;
			}

			base.OnStop();
		}
	}

}
