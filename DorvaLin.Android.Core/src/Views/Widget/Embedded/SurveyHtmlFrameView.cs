/*
 * Shows a survey page in which native Android dialogs stand in for the page's date inputs and
 * select lists. After each page load a script is injected that hooks those elements. The script
 * calls a Java object exposed to the page as "dorvalin", which moves each call to the main thread
 * and invokes this view's dialog methods. The chosen value is written back, through the content
 * object, into the element the script remembered, and a change event is dispatched. Detaching
 * removes the bridge and drops the activity context.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Webkit;
using Java.Interop;
using Org.Json;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.Framework.Widget.Web;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
	[WidgetViewFor(typeof(SurveyHtmlFrameViewModel), FormState.Read)]
	public class SurveyHtmlFrameView :  HtmlFrameView
	{
		/// <summary>
		/// The original context, kept for dialogs because the base view is built on the application
		/// context; it is assigned only after the base constructor has already created the bridge.
		/// </summary>
		private Context _activityContext;

		private SurveyHtmlWebObject _webObject;

		public SurveyHtmlFrameView(Context context) : base(context)
		{
			_activityContext = context;
		}

		protected override HtmlFrameWebViewClient CreateWebViewClient(IHtmlFrameContent content)
		{
			// Runs from the base constructor, before _activityContext is assigned; the callbacks
			// read it only later, when the page calls them.
			_webObject = new SurveyHtmlWebObject(ShowDatePicker, ShowSelector);
			// Exposes the bridge to page scripts as the global "dorvalin", which the injected
			// script calls.
			AddJavascriptInterface(_webObject, "dorvalin");
			return new SurveyHtmlFrameWebViewClient(content);
		}

		private void ShowDatePicker(string currentDateString)
		{
			// Falls back to today when the page sends an empty value or one not in yyyy-MM-dd
			// form.
			var date = DateTime.Today;
			if (!string.IsNullOrEmpty(currentDateString) &&
			    DateTime.TryParseExact(currentDateString, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
			{
				date = parsedDate;
			}

			// DatePickerDialog counts months from 0, hence Month - 1 here and Month + 1 in
			// OnDateSelected; March goes in as 2 and is written back as "03".
			var dialog = new DatePickerDialog(_activityContext, OnDateSelected, date.Year, date.Month - 1, date.Day);
			dialog.Show();
		}

		private void OnDateSelected(object sender, DatePickerDialog.DateSetEventArgs eventArgs)
		{
			string jsVal = string.Format("{0:D4}-{1:D2}-{2:D2}", eventArgs.Year, eventArgs.Month + 1, eventArgs.DayOfMonth);
			// The target is the element the injected script stored in window.activeDatePicker, and
			// the change event lets the page react as it would to a user edit.
			Content?.ExecuteJavaScript($@"
                window.activeDatePicker.value = '{jsVal}';
                window.activeDatePicker.dispatchEvent(new Event('change'));", HtmlFrameContentExecutionTime.AfterLoaded);
		}

		private void ShowSelector(int selectedIndex, JSONArray labelsArray)
		{
			// Labels arrive as a JSON array of option texts in option order, so a dialog item
			// index maps straight to an option index.
			var selectedValues = new List<string>(labelsArray.Length());
			for (int i = 0; i < labelsArray.Length(); i++)
			{
				selectedValues.Add(labelsArray.GetString(i));
			}

			var dialog = new AlertDialog.Builder(_activityContext)
						 .SetTitle(DorvaLin.Core.Base.Resource.Strings.Strings.DialogOverflowMenuTitle)
						 .SetItems(selectedValues.ToArray(), OnSelectorItemSelected)
						 .SetNegativeButton(DorvaLin.Core.Base.Resource.Strings.Strings.CancelButtonCaption, OnSelectorNegativeButtonSelected)
						 .Show();
		}

		private void OnSelectorItemSelected(object sender, DialogClickEventArgs eventArgs)
		{
			// Negative values are dialog button codes rather than list positions, so they are
			// ignored.
			if (eventArgs.Which < 0)
				return;

			Content?.ExecuteJavaScript($@"
                window.activeSelector.value = window.activeSelector.options[{eventArgs.Which}].value;
                window.activeSelector.dispatchEvent(new Event('change'));", HtmlFrameContentExecutionTime.AfterLoaded);
		}

		/// <summary>
		/// Dismisses the dialog the click came from; nothing is written back to the page.
		/// </summary>
		private void OnSelectorNegativeButtonSelected(object sender, DialogClickEventArgs eventArgs)
		{
			(sender as AlertDialog)?.Dismiss();
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			// Runs after the base detach, which may already have unloaded the page; clearing
			// _webObject means the bridge is removed only once.
			if (_webObject != null)
			{
				RemoveJavascriptInterface("dorvalin");
				_webObject.Dispose();
				_webObject = null;
				_activityContext = null;
			}
		}

		public class SurveyHtmlWebObject : Java.Lang.Object
		{
			private Action<string> _showDatePickerAction;
			private Action<int, JSONArray> _showSelectorAction;

			public SurveyHtmlWebObject(Action<string> showDatePickerAction, Action<int, JSONArray> showSelectorAction)
			{
				_showDatePickerAction = showDatePickerAction;
				_showSelectorAction = showSelectorAction;
			}

			[Export, JavascriptInterface]
			public void showDatePicker(string date)
			{
				// Page scripts call this on a WebView thread rather than the UI thread, so the
				// dialog work is posted to the main thread; the lowercase name is the one the
				// injected script calls.
				MainThreadDispatcher.InvokeStatic(() => _showDatePickerAction?.Invoke(date));
			}

			[Export, JavascriptInterface]
			public void showSelector(int selectedIndex, string labelsArrayJson)
			{
				MainThreadDispatcher.InvokeStatic(() =>
				{
					// The JSON text is parsed on the main thread, inside the posted action.
					var labelsArray = new JSONArray(labelsArrayJson);
					_showSelectorAction?.Invoke(selectedIndex, labelsArray);
				});
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Clearing the actions releases the view's methods, and the ?.Invoke in each
					// bridge method then invokes nothing.
					_showDatePickerAction = null;
					_showSelectorAction = null;
				}
				base.Dispose(disposing);
			}
		}

		protected class SurveyHtmlFrameWebViewClient : HtmlFrameWebViewClient
		{
			/// <summary>
			/// Polls every 1000 ms until an element with id "survey" exists and the first
			/// "qLoading" element, if any, is hidden, then stops polling and hooks the inputs.
			/// Clicks on date inputs and selects are cancelled, the clicked element is stored on
			/// window, and the bridge is called. Mousedown on a select is cancelled as well, so the
			/// page's own list does not open.
			/// </summary>
			private const string JS_DIALOGREPLACER = @"
(function(){
    var interval = setInterval(function(){
        var loadingIndicators = document.getElementsByClassName(""qLoading"");
        if (!document.getElementById(""survey"") || (loadingIndicators.length > 0 && isVisible(loadingIndicators[0])))
            return;
        clearInterval(interval);

        var dateNodes = document.querySelectorAll(""input[type='date']"");
        for (let i = 0; i < dateNodes.length; i++){
            dateNodes[i].addEventListener(""click"", function(event){
                event.preventDefault();
                window.activeDatePicker = this;
                dorvalin.showDatePicker(this.value);
            });
        }

        var selectNodes = document.querySelectorAll(""select"");
        for (let i = 0; i < selectNodes.length; i++){
            selectNodes[i].addEventListener(""mousedown"", function(event){
                event.preventDefault();
            });

            selectNodes[i].addEventListener(""click"", function(event){
                event.preventDefault();
                window.activeSelector = this;
                var labels = [];
                for (let j = 0; j < this.options.length; j++) {
                    labels.push(this.options[j].text);
                }
                dorvalin.showSelector(this.selectedIndex, JSON.stringify(labels));
            });
        }
    }, 1000);

    function isVisible(element) {
        var style = window.getComputedStyle(element);
        return !(style.display === 'none' || style.visibility === 'hidden');
    }
})();";

			public SurveyHtmlFrameWebViewClient(IHtmlFrameContent content) : base(content)
			{
			}

			public override void OnPageFinished(WebView view, string url)
			{
				// Injected before the base notifies that the page finished, with the
				// Immediately timing so it is not held back.
				InjectDialogReplacerScript();
				base.OnPageFinished(view, url);
			}

			private void InjectDialogReplacerScript()
			{
				Content?.ExecuteJavaScript(JS_DIALOGREPLACER, HtmlFrameContentExecutionTime.Immediately);
			}
		}
	}
}
