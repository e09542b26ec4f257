/*
 * Shows an address record as a business card: a name line, a caption, a company name, a picture
 * and a row of contact actions. ApplyContext only acts when the primary context item is an Address
 * data object. In that case it stores the record, binds six of its fields and starts loading the
 * picture without waiting for it. Each field change then raises change notifications for the
 * derived text properties. OpenCompany loads the record named by the primary-organisation field
 * from the backend and opens it through the owning form on the main thread, turning failures into
 * error dialogs. OnUnload detaches the field handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using VelreRa.Data;
using VelreRa.Extensions;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.BusinessCard;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.RadialMenu;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity;
using AddressUtil = DorvaLin.Core.DSL.ViewModel.Data.Util.AddressUtil;

namespace DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard
{
    /// <summary>
    /// Business card widget view model. Its text properties index the field handles directly, so
    /// they assume ApplyContext has already found an Address record.
    /// </summary>
    public class BusinessCardViewModel : WidgetViewModel<IBusinessCardDefinition>
    {
        private readonly IBackend _backend;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        private readonly IWindowManager _windowManager;

        /// <summary>
        /// The address record from the context; it stays null until ApplyContext sees an Address,
        /// and IsCompany treats null as "not a company".
        /// </summary>
        private ICoreDataObject _dataObject;

        /// <summary>
        /// Bound in SetCoreFields, each with FieldOnValueChanged attached; OnUnload detaches them
        /// again and skips any that were never bound.
        /// </summary>
        private ICoreField _addressTermField;

        private ICoreField _titleField;
        private ICoreField _captionField;
        private ICoreField _companyNameField;
        private ICoreField _companyName2Field;
        /// <summary>
        /// Holds the linked organisation's GUID as a string; a null or empty value makes
        /// CanNavigateToCompany false.
        /// </summary>
        private ICoreField _primaryOrganisationField;

        public string Title => GetTitle();
        public string Caption => GetCaption();
        public bool IsCompany => _dataObject != null && AddressUtil.GetAddressType(_dataObject) == AddressUtil.AddressType.Company;
        public string CompanyName => GetCompanyName();
        public bool CanNavigateToCompany => !string.IsNullOrEmpty(CompanyGuid);
        /// <summary>
        /// Read fresh on each access, so navigation uses the field's value at the moment of the
        /// call.
        /// </summary>
        private string CompanyGuid => _primaryOrganisationField.GetValue<string>();

        /// <summary>
        /// Starts as CrossImage.Empty so bindings have a value before SetImageAsync completes; the
        /// setter raises PropertyChanged so the view picks up the loaded image.
        /// </summary>
        private ICrossImage _addressImage = CrossImage.Empty;
        public ICrossImage AddressImage
        {
            get
            {
                return _addressImage;
            }
            set
            {
                _addressImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new command is built on every get; it hands OpenCompany to the cross dispatcher and
        /// does not wait for it to finish.
        /// </summary>
        public ICommand OpenCompanyDetailsCommand => new SimpleCommand(() => _crossDispatcher.ExecuteAndForget(OpenCompany));


        private readonly IMessagingService _messagingService;
        private readonly IPhoneCallService _phoneCallService;
        private readonly ISession _session;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IImageProviders _imageProviders;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly ISystemServices _systemServices;
        private readonly IRadialMenuViewModelFactory _radialMenuViewModelFactory;
        private readonly INavigationService _navigationService;
        private readonly IApplicationStates _applicationStates;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IBackendSession _backendSession;
        private readonly ICustomFormNavigationFactory _customFormNavigationFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IAppSpecificStrings _appSpecificStrings;
        private readonly IFeatureSet _featureSet;
        /// <summary>
        /// Filled in ApplyContext; each call that finds an Address appends another set of four
        /// actions to the list.
        /// </summary>
        public List<AddressActionViewModel> Actions { get; set; } = new List<AddressActionViewModel>();

        /// <summary>
        /// Only stores the injected services; nothing is read or subscribed until Initialize and
        /// ApplyContext run.
        /// </summary>
        public BusinessCardViewModel(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, IMainThreadDispatcher mainThreadDispatcher, IWindowManager windowManager, IMessagingService messagingService, IPopupViewModelFactory popupViewModelFactory, IAppSpecificStrings appSpecificStrings, IFeatureSet featureSet, IPhoneCallService phoneCallService, ISession session, ICrossDispatcher crossDispatcher, IImageProviders imageProviders, IStorageItemRepository storageItemRepository, ISystemServices systemServices, IRadialMenuViewModelFactory radialMenuViewModelFactory, IBackendSession backendSession, ICustomFormNavigationFactory customFormNavigationFactory, INavigationService navigationService, IApplicationStates applicationStates, IDateTimeInfoProvider dateTimeInfoProvider, IDefinitionRepository definitionRepository)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _mainThreadDispatcher = mainThreadDispatcher;
            _windowManager = windowManager;
            _messagingService = messagingService;
            _popupViewModelFactory = popupViewModelFactory;
            _appSpecificStrings = appSpecificStrings;
            _featureSet = featureSet;
            _phoneCallService = phoneCallService;
            _session = session;
            _crossDispatcher = crossDispatcher;
            _imageProviders = imageProviders;
            _storageItemRepository = storageItemRepository;
            _systemServices = systemServices;
            _radialMenuViewModelFactory = radialMenuViewModelFactory;
            _navigationService = navigationService;
            _applicationStates = applicationStates;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _definitionRepository = definitionRepository;
            _backendSession = backendSession;
            _customFormNavigationFactory = customFormNavigationFactory;
        }

        public override void Initialize()
        {
            base.Initialize();
            // The lambda reads Mode each time the aggregator evaluates it, so the condition
            // follows later mode changes rather than the mode at initialisation.
            VisibilityAggregator.AddConditionFunc(() => Mode == FormState.Edit, false);
        }

        public override async Task ApplyContext(IContext context)
        {
            // A context without an Address primary object, or with a null DataObject (caught by
            // ?.), leaves the widget unbound: no fields, no actions, and base.ApplyContext is not
            // called.
            if (context.TryGetPrimary(out DataObjectContextItem dataObjectContextItem) && dataObjectContextItem.DataObject?.ObjectTypeName == ObjectTypeNames.Address)
            {
                _dataObject = dataObjectContextItem.DataObject;

                // Must follow the assignment above, because SetCoreFields indexes _dataObject to
                // get each field.
                SetCoreFields();
                // Fire-and-forget: the context is applied without waiting for the image, and
                // AddressImage stays Empty until the load sets it.
                SetImageAsync().Forget();
                Actions.Add(new AddressMailActionViewModel(_windowManager, _messagingService, _popupViewModelFactory, _dataObject));
                Actions.Add(new AddressPhoneActionViewModel(_windowManager, _phoneCallService, _popupViewModelFactory, _dataObject));
                Actions.Add(new AddressWebActionViewModel(_windowManager, _systemServices, _popupViewModelFactory, _dataObject));
                // Unlike the three contact actions, this one also receives the owning form and the
                // session, navigation and settings services.
                Actions.Add(new AddressShowEbidInformationActionViewModel(OwnerForm, _dataObject, _session, _backendSession, _customFormNavigationFactory, _navigationService, _applicationStates, _featureSet, _dateTimeInfoProvider, _definitionRepository));
                // The base runs last, once fields and actions already exist.
                await base.ApplyContext(context);
            }
        }

        private void SetCoreFields()
        {
            _addressTermField = GetAndSubscribeField((FieldName)"ADDRESSTERM");
            _titleField = GetAndSubscribeField((FieldName)"TITLE");
            _captionField = GetAndSubscribeField((FieldName)"CAPTION");
            _companyNameField = GetAndSubscribeField((FieldName)"COMPNAME");
            _companyName2Field = GetAndSubscribeField((FieldName)"COMPNAME2");
            _primaryOrganisationField = GetAndSubscribeField((FieldName)"PRIMARYORGANISATION");
        }

        private string GetTitle()
        {
            if (IsCompany)
            {
                return string.Empty;
            }

            // Persons get the two values joined by one space, e.g. term "Mr" and title "Dr" give
            // "Mr Dr", while a null title gives just "Mr"; companies get an empty string.
            return ConcatFields(_addressTermField, _titleField);
        }

        private string GetCaption()
        {
            string caption = _captionField.GetValue<string>();
            if (!string.IsNullOrEmpty(caption))
            {
                return caption;
            }
            // With no caption, companies get the app-specific placeholder text and persons get the
            // shared resource string.
            return IsCompany ? _appSpecificStrings.AddressUnknownCompany : Base.Resource.Strings.Strings.AddressUnknownContact;
        }

        private string GetCompanyName()
        {
            if (IsCompany)
            {
                return string.Empty;
            }

            // Shown only for persons, e.g. COMPNAME "North" with a null COMPNAME2 gives "North "
            // and, after Trim, "North".
            return ConcatFields(_companyNameField, _companyName2Field);
        }

        private string ConcatFields(ICoreField coreField1, ICoreField coreField2)
        {
            // Null values become empty strings and Trim drops the separating space, so two empty
            // fields yield "" instead of " ".
            return $"{coreField1.GetValue<string>() ?? string.Empty} {coreField2.GetValue<string>() ?? string.Empty}".Trim();
        }

        private async Task SetImageAsync()
        {
            // The company/person icon is chosen before any await, from IsCompany at the start of
            // the load.
            string defaultImageResourceName = GetDefaultImageResourceName();
            // Unsaved records take their picture from the pending stream, which needs an await;
            // saved records are looked up synchronously by GGUID through the image provider.
            AddressImage = _dataObject.IsNew ?
                    await GetAddressImageForNewRecord(defaultImageResourceName) : GetAddressImageForExistingRecord(defaultImageResourceName);
        }

        private string GetDefaultImageResourceName()
        {
            return IsCompany ? "businesscard_icon_address_company" : "businesscard_icon_address_person";
        }

        private async Task<ICrossImage> GetAddressImageForNewRecord(string fallbackResource)
        {
            // Only a wrapped SavingDataObject offers a stream provider; any other wrapper yields
            // null and ends at the resource icon.
            var data = (_dataObject.WrappedDataObject as SavingDataObject)?.StreamProvider;
            if (data != null)
            {
                // A file-backed provider already has a file, so it is passed to the builder
                // directly, with the resource added after it.
                if (data is GenericFileStreamProvider fileStreamProvider)
                {
                    return new CrossImageBuilder()
                        .AddImageFile(fileStreamProvider.File)
                        .AddImageResource(fallbackResource)
                        .Build();
                }

                // Any other provider's stream is copied into a temporary file from the storage
                // repository, under a fixed name, so the builder can load it as a file.
                Stream stream = await data.GetStreamAsync();
                if (stream != null)
                {
                    var temporaryFile = _storageItemRepository.GetTemporaryFile("NewAddressImage");
                    await temporaryFile.WriteStreamAsync(stream);

                    return new CrossImageBuilder()
                        .AddImageFile(temporaryFile)
                        .AddImageResource(fallbackResource)
                        .Build();
                }
            }

            // Reached when there is no provider or the provider returned a null stream.
            return CrossImage.FromResource(fallbackResource);
        }

        private ICrossImage GetAddressImageForExistingRecord(string fallbackResource)
        {
            var cib = new CrossImageBuilder();
            // The progress tracker is passed only when an owner form exists; without one the
            // provider receives null.
            _imageProviders.AddressImages.AddImageToBuilder(cib, _dataObject.GGUID, true, OwnerForm?.ProgressTracker);
            // The resource icon is added after whatever the provider put into the builder.
            return cib.AddImageResource(fallbackResource).Build();
        }

        protected internal async Task OpenCompany()
        {
            // The command can be invoked even when no company is linked, so this guard turns that
            // case into a no-op.
            if (!CanNavigateToCompany)
            {
                return;
            }
            // Errors are caught inside the progress wrapper, so none escape to the fire-and-forget
            // caller. The final catch also covers failures thrown while navigating.
            await ExecuteWithProgressAsync(async () =>
            {
                try
                {
                    // The string GUID is cast to GUID at call time; a value that is not a valid
                    // GUID ends in the generic error branch.
                    IDataObject dataObject = await _backend.GetDataObject(new ObjectTypeName("ADDRESS"), (GUID)CompanyGuid);
                    NavigateToCompany(dataObject);
                }
                catch (NoConnectionException)
                {
                    ShowErrorMessage(Base.Resource.Strings.Strings.ErrorMessageRequireInternetConnection);
                }
                catch (NotFoundException)
                {
                    ShowErrorMessage(Base.Resource.Strings.Strings.ErrorMessageNavigateToLink);
                }
                catch (Exception)
                {
                    ShowErrorMessage(Base.Resource.Strings.Strings.ErrorMessageUnknownError);
                }
            });
        }

        private void NavigateToCompany(IDataObject dataObject)
        {
            // The fetched record is wrapped as a partial core object and passed both as the
            // one-item list and as the current item. The intent is then opened through the
            // main-thread dispatcher, because this code runs in an async continuation.
            ICoreDataObject companyDataObject = _coreDataObjectFactory.CreatePartial(dataObject);
            var context = new DataObjectWithCustomMassDataContextItem(new[] { companyDataObject }, companyDataObject, null);
            var intentProperty = new IntentProperty("smartdesign.base.OpenRecordWithList");
            _mainThreadDispatcher.Invoke(() => OwnerForm.Navigate(intentProperty, context));
        }

        private void ShowErrorMessage(string message)
        {
            // UI dialogs go through the main-thread dispatcher for the same reason as navigation.
            _mainThreadDispatcher.Invoke(() => _windowManager.ShowDialog(Base.Resource.Strings.Strings.ErrorTitle, message));
        }

        /// <summary>
        /// A new AsyncCommand is created on each get.
        /// </summary>
        public IAsyncCommand OpenRadialMenuCommand => new AsyncCommand<OpenRadialMenuParameter>(OpenRadialMenuAsync);
        private async Task OpenRadialMenuAsync(OpenRadialMenuParameter openRadialMenuParameter)
        {
            // The menu needs the owner form's context to carry a primary item with a data object;
            // otherwise the call returns without showing anything.
            if (OwnerForm?.Context == null || !OwnerForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItem))
            {
                return;
            }
            var radialMenuCoreDataObjectSource = new DSL.ViewModel.RadialMenu.DataSource.RadialMenuCoreDataObjectSource(contextItem);
            // Passes the current AddressImage, which is still Empty if the image load has not
            // finished.
            await _radialMenuViewModelFactory.ShowForDataSourceAsync(_windowManager, OwnerForm, this, radialMenuCoreDataObjectSource, AddressImage,
                openRadialMenuParameter);
        }

        public override void OnShownAgain()
        {
            // Only in Edit mode are the picture reloaded and each action refreshed; the base
            // handler runs in every mode.
            if (Mode == FormState.Edit)
            {
                SetImageAsync().Forget();
                foreach (AddressActionViewModel addressActionViewModel in Actions)
                {
                    addressActionViewModel.OnShownAgain();
                }
            }
            base.OnShownAgain();
        }

        public override void OnUnload()
        {
            // Unsubscribe ignores null, so unloading a widget whose ApplyContext never bound
            // fields does nothing here.
            Unsubscribe(_addressTermField);
            Unsubscribe(_titleField);
            Unsubscribe(_captionField);
            Unsubscribe(_companyNameField);
            Unsubscribe(_companyName2Field);
            Unsubscribe(_primaryOrganisationField);
            base.OnUnload();
        }

        /// <summary>
        /// A change in any of the six fields raises all four notifications, whichever field
        /// changed; IsCompany and AddressImage are not re-announced.
        /// </summary>
        private void FieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Caption));
            OnPropertyChanged(nameof(CompanyName));
            OnPropertyChanged(nameof(CanNavigateToCompany));
        }

        private ICoreField GetAndSubscribeField(FieldName fieldName)
        {
            // Each call attaches one handler, so a field bound twice would notify twice per
            // change.
            ICoreField result = _dataObject[fieldName];
            Subscribe(result);
            return result;
        }

        private void Subscribe(ICoreField field)
        {
            field.ValueChanged += FieldOnValueChanged;
        }

        private void Unsubscribe(ICoreField field)
        {
            if (field != null)
            {
                field.ValueChanged -= FieldOnValueChanged;
            }
        }

        public override async Task ReloadAsync()
        {
            // Unlike ApplyContext, a reload waits for the picture before the base reload runs.
            await SetImageAsync();
            await base.ReloadAsync();
        }
    }
}
