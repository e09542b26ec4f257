/*
 * Provides a button that opens a survey web page in an overlay popup, taking the page URL from an
 * attribute of a data object found in the applied context. ApplyContext resolves that data object
 * first, and opens the survey at once when the owner form's parameters ask for it. Opening needs a
 * network connection, a non-empty URL and a created form that contains a survey HTML frame.
 * Closing the popup reloads the owner form.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Survey
{
	public class SurveyActionGroupViewModel : WidgetViewModel<IOpenLinkButtonDefinition>
	{
		#region Fields

		private readonly IFormViewModelFactory _formViewModelFactory;

		private ICoreDataObject _dataObject;

		private readonly IPopupViewModelFactory _popupViewModelFactory;

		private readonly IDeviceInfoProvider _deviceInfoProvider;

		private readonly IWindowManager _windowManager;

		private readonly ICrossDispatcher _crossDispatcher;

		#endregion


		#region UI Properties

		/// <summary>
		/// Null until ApplyContext has resolved a data object; it reads the same attribute that
		/// OpenSurvey uses as the URL.
		/// </summary>
		public string Ref => _dataObject?[Definition.Ref.Name].GetValue<string>();

		public string Icon => "item_icon_document_type_url";

		public string Caption => Definition.Caption;

		#endregion


		#region Commands

		/// <summary>
		/// Each read builds a new SimpleCommand that wraps OpenSurvey.
		/// </summary>
		public System.Windows.Input.ICommand OpenSurveyCommand => new SimpleCommand(OpenSurvey);

		#endregion


		#region Constructors

		public SurveyActionGroupViewModel(
			IFormViewModelFactory formViewModelFactory,
			IPopupViewModelFactory popupViewModelFactory,
			IDeviceInfoProvider deviceInfoProvider,
			IWindowManager windowManager,
			ICrossDispatcher crossDispatcher
		)
		{
			_formViewModelFactory = formViewModelFactory;
			_popupViewModelFactory = popupViewModelFactory;
			_windowManager = windowManager;
			_crossDispatcher = crossDispatcher;
			_deviceInfoProvider = deviceInfoProvider;
		}

		public override async Task ApplyContext(IContext context)
		{
			DataObjectContextItem dataObjectContextItem;
			// With no context item name the primary context item is used; otherwise the lookup
			// goes by the context item name.
			if (string.IsNullOrEmpty(Definition.Ref?.ContextItemName))
			{
				context.TryGetPrimary(out dataObjectContextItem);
			}
			else
			{
				context.TryGet(Definition.Ref.ContextItemName, out dataObjectContextItem);
			}

			// Stays null when no matching context item exists, which makes Ref null and makes
			// OpenSurvey return early.
			_dataObject = dataObjectContextItem?.DataObject;

			// Runs after _dataObject is set, so an automatic open already sees the URL; a missing
			// parameter or owner form counts as false.
			if (OwnerForm?.Parameters.GetParameter<SurveyRecordFormParameter>()?.OpenSurveyAutomatically ?? false)
			{
				OpenSurvey();
			}

			await base.ApplyContext(context);
		}

		#endregion


		private void OpenSurvey()
		{
			// Checked before anything else, so the error dialog appears even when there is no data
			// object or URL; every later exit is silent.
			if (!_deviceInfoProvider.NetworkConnectionAvailable)
			{
				_windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
				return;
			}
			if (_dataObject == null)
			{
				return;
			}

			var refAttributeName = Definition.Ref?.Name;
			if (string.IsNullOrEmpty(refAttributeName))
			{
				return;
			}

			var url = _dataObject[refAttributeName].GetValue<string>();
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			
			var formViewModel = _formViewModelFactory.CreateCustomForm("dorvalin.questionaire", "dorvalin.questionaire.QuestionaireForm");

			// Without a survey HTML frame in the created form there is nowhere to load the URL, so
			// no popup is shown.
			var htmlFrame = formViewModel.FindWidgetByType<SurveyHtmlFrameViewModel>();
			if (htmlFrame == null)
			{
				return;
			}
			htmlFrame.SurveyUrl = url;

			var surveyPopup = _popupViewModelFactory.CreateFromForm(
				formViewModel: formViewModel,
				title: string.Empty,
				buttons: Enumerable.Empty<DialogPopupButton>(),
				style: PopupStyle.Overlay
			);
			// The handler detaches itself on close, so each popup triggers at most one reload.
			surveyPopup.OnClosed += OnSurveyPopupClosed;
			_windowManager.ShowPopup(surveyPopup);
		}


		private void OnSurveyPopupClosed(PopupViewModel popupViewModel)
		{
			popupViewModel.OnClosed -= OnSurveyPopupClosed;
			// The reload is dispatched without being awaited; with no owner form nothing is
			// reloaded.
			_crossDispatcher.ExecuteAndForget(() => OwnerForm?.ReloadAsync());
		}
	}
}
