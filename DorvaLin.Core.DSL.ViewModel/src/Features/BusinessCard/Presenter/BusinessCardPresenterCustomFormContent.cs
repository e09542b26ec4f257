/*
 * Shows the session owner's own address record as a business card inside a custom form. A web view
 * loads pages from a resource folder through a local hosting session, and the page calls back over
 * a bridge to ask for the card or to toggle screen brightness. The address record is loaded lazily
 * at most once and shared by the show, configure and share actions. Which fields appear is set by
 * creation options stored as JSON in the session's setting storage; the configure popup rewrites
 * them and asks the page to refresh. The form must be created before the web view initializes, and
 * unloading disposes the hosting session, channel and brightness session.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Handler.Address;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator;
using DorvaLin.Core.DSL.ViewModel.Form.Custom;
using DorvaLin.Core.DSL.ViewModel.Layout.Popup.Selectors;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Request;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response;
using DorvaLin.Core.Framework.Common.Web.Hosting.Response.Content;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Header;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.Presenter
{
    internal class BusinessCardPresenterCustomFormContent : ICustomFormContent
    {
        /// <summary>
        /// Result of the one-time address load. Every path in LoadAddressAsync fills either the
        /// object or the message, and callers treat a null CoreDataObject as failure and show
        /// ErrorMessage instead.
        /// </summary>
        private class DataObjectLoadingResult
        {
            public ICoreDataObject CoreDataObject { get; }
            
            public string ErrorMessage { get; }

            public DataObjectLoadingResult(ICoreDataObject coreDataObject, string errorMessage)
            {
                CoreDataObject = coreDataObject;
                ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        /// One entry in the configure popup. Type names the option the entry toggles. For address,
        /// phone, email, URL and fax entries the value is the boxed item type enum; it is null for
        /// the four single-field flags.
        /// </summary>
        internal class BusinessCardCreationOptionsSelectorItem
        {
            private readonly object _value;

            public BusinessCardCreationOptionsSelectorItemType Type { get; }

            public BusinessCardCreationOptionsSelectorItem(BusinessCardCreationOptionsSelectorItemType type, object value = null)
            {
                _value = value;
                Type = type;
            }

            /// <summary>
            /// Unboxing cast: T must be exactly the enum type that was boxed, or an
            /// InvalidCastException is thrown.
            /// </summary>
            public T GetValue<T>()
            {
                return (T)_value;
            }
        }

        /// <summary>
        /// The first four members map to boolean Include flags, and the other five to type arrays,
        /// in CreateBusinessCardCreationOptions.
        /// </summary>
        internal enum BusinessCardCreationOptionsSelectorItemType
        {
            CompanyName,
            Department,
            Title,
            Birthday,
            Address,
            Phone,
            Email,
            Url,
            Fax
        }

        /// <summary>
        /// Serves one fixed SVG regardless of the request or path, re-encoding its text as UTF-8
        /// bytes on every request.
        /// </summary>
        public class BarcodeSvgWebRequestHandler : IWebRequestHandler
        {
            private readonly BarcodeSvg _barcodeSvg;

            public BarcodeSvgWebRequestHandler(BarcodeSvg barcodeSvg)
            {
                _barcodeSvg = barcodeSvg;
            }

            public Task<IWebResponse> HandleAsync(IWebRequest request, WebPath relevantPath)
            {
                return Task.FromResult<IWebResponse>(WebResponse.CreateSuccess(new BinaryWebResponseContent(Encoding.UTF8.GetBytes(_barcodeSvg.Content), new ContentType("image/svg+xml", "UTF-8"))));
            }
        }

        /// <summary>
        /// Setting key for the serialized creation options; a missing or empty value means the
        /// defaults from GetBusinessCardCreationOptions.
        /// </summary>
        private const string KEY_BUSINESS_CARD_CREATION_OPTIONS = "BusinessCardPresenterBusinessCardCreationOptions";

        private static readonly ILogger Logger = LogManager.Get<BusinessCardPresenterCustomFormContent>();

        /// <summary>
        /// Used to look up the in-app definition in Configure; if no definition exists, the form is
        /// left unconfigured.
        /// </summary>
        public const string AppID = "smartdesign.mybusinesscard";
        
        /// <summary>
        /// Read-mode intent of the screen; one page is kept below it.
        /// </summary>
        public static readonly IntentDefinition Intent = new IntentDefinition("smartdesign.mybusinesscard.ShowBusinessCard")
        {
            Mode = Model.Form.FormState.Read,
            PagesToKeep = 1,
            Type = IntentType.Default
        };

        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;
        private readonly ISession _session;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBusinessCardFactory _businessCardFactory;
        private readonly IVCardCreator _vCardCreator;
        private readonly IBarcodeGenerator _barcodeGenerator;
        private readonly IDisplayService _displayService;
        private readonly ICommandHandlerFactory _commandHandlerFactory;
        private readonly IDialogManager _dialogManager;
        private readonly ISelectorPopupBuilderFactory _selectorPopupBuilderFactory;
        private readonly IDateFormatter _dateFormatter;
        /// <summary>
        /// The cached Task is shared by configure, share and show, so the record is fetched once
        /// per instance. A failed result, which carries a message, also stays cached and is not
        /// retried.
        /// </summary>
        private readonly Lazy<Task<DataObjectLoadingResult>> _lazyAddressCoreDataObjectResult;
        
        /// <summary>
        /// Set later in the lifecycle: the form by OnFormCreated, the hosting session and channel
        /// by InitializeWebViewAsync, and the brightness session by the toggle handler. The null
        /// checks elsewhere depend on this order.
        /// </summary>
        private ICustomForm _customForm;
        private IWebHostingSession _webHostingSession;
        private IBridgedWebViewChannel _webViewChannel;
        private IDisposable _displayBrightnessSession;

        public BusinessCardPresenterCustomFormContent(IWebHostingSessionFactory webHostingSessionFactory, IWebViewChannelBuilderFactory webViewChannelBuilderFactory, IInAppDefinitionRepository inAppDefinitionRepository,
            ISession session, IDataObjectRepository dataObjectRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBusinessCardFactory businessCardFactory,
            IVCardCreator vCardCreator, IBarcodeGenerator barcodeGenerator, IDisplayService displayService, ICommandHandlerFactory commandHandlerFactory, IDialogManager dialogManager,
            ISelectorPopupBuilderFactory selectorPopupBuilderFactory, IDateFormatter dateFormatter)
        {
            _webHostingSessionFactory = webHostingSessionFactory;
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _session = session;
            _dataObjectRepository = dataObjectRepository;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _businessCardFactory = businessCardFactory;
            _vCardCreator = vCardCreator;
            _barcodeGenerator = barcodeGenerator;
            _displayService = displayService;
            _commandHandlerFactory = commandHandlerFactory;
            _dialogManager = dialogManager;
            _selectorPopupBuilderFactory = selectorPopupBuilderFactory;
            _dateFormatter = dateFormatter;
            _lazyAddressCoreDataObjectResult = new Lazy<Task<DataObjectLoadingResult>>(LoadAddressAsync);
        }

        /// <summary>
        /// Checks run in order: the Address object type must be known, the owner must reference an
        /// address, then the fetch runs. Each failure becomes a user-facing message rather than an
        /// exception, so the cached Task never faults from the fetch.
        /// </summary>
        private async Task<DataObjectLoadingResult> LoadAddressAsync()
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out ObjectType objectType))
            {
                return new DataObjectLoadingResult(null, Strings.BusinessCardPresenterDataCouldNotBeLoadedErrorMessage);
            }

            if (_session.Owner.AddressGuid == null)
            {
                return new DataObjectLoadingResult(null, Strings.BusinessCardPresenterNoAddressRecordAssociatedErrorMessage);
            }

            try
            {
                return new DataObjectLoadingResult(await _dataObjectRepository.GetAsync(objectType, _session.Owner.AddressGuid), null);
            }
            catch (OfflineNotFoundException)
            {
                return new DataObjectLoadingResult(null, Strings.BusinessCardPresenterAddressRecordNotAvailableOfflineErrorMessage);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to load address", exception);
                return new DataObjectLoadingResult(null, Strings.BusinessCardPresenterDataCouldNotBeLoadedErrorMessage);
            }
        }

        /// <summary>
        /// Must run before the web view initializes, because InitializeWebViewAsync reads
        /// _customForm.ProgressTracker directly.
        /// </summary>
        public void OnFormCreated(ICustomForm customForm)
        {
            _customForm = customForm;
            _customForm.Hidden += OnHidden;
        }

        /// <summary>
        /// Leaving the screen restores the brightness, and the next toggle starts a new brightness
        /// session.
        /// </summary>
        private void OnHidden(object sender, EventArgs eventArgs)
        {
            _displayBrightnessSession?.Dispose();
            _displayBrightnessSession = null;
        }

        /// <summary>
        /// Each disposed field is also nulled. After unloading, the Invoke_ methods and the QR
        /// registration become no-ops, and a repeated call does nothing.
        /// </summary>
        public void OnFormUnloading()
        {
            if (_customForm != null)
            {
                _customForm.Hidden -= OnHidden;
            }

            _displayBrightnessSession?.Dispose();
            _displayBrightnessSession = null;

            _webHostingSession?.Dispose();
            _webHostingSession = null;

            _webViewChannel?.Dispose();
            _webViewChannel = null;
        }

        /// <summary>
        /// Builds a right-aligned toolbar from an overflow menu and three widget factories
        /// (configure, new contact, share), with the web view as the root widget.
        /// </summary>
        public void Configure(ICustomFormConfigurator configurator)
        {
            if (!_inAppDefinitionRepository.TryGetInApp(AppID, out InAppDefinition inApp))
            {
                return;
            }

            configurator.WithAppId(AppID)
                .WithIntentDefinition(Intent)
                .WithTitle(inApp.Name)
                .WithStyle(FormStyle.Default)
                .WithWidgetsInToolbar(Alignment.RIGHT, CreateActionMenu(),
                    () => configurator.AddWidget(CreateConfigureBusinessCardCommand()),
                    () => configurator.AddWidget(CreateNewFromBusinessCardCommand()),
                    () => configurator.AddWidget(CreateShareBusinessCardCommand()))
                .WithRootWidget(() => configurator.AddControl(CreateWebView));
        }

        /// <summary>
        /// Icon-only overflow button that holds the toolbar commands.
        /// </summary>
        private static ToolbarItemListDefinition CreateActionMenu()
        {
            return new ToolbarItemListDefinition
            {
                Icon = new CommandIconProperty(CrossCraftyCommandIcons.GetMobileInternalIcon("overflow")),
                Style = ButtonStyle.ICON
            };
        }

        private WidgetViewModel CreateConfigureBusinessCardCommand()
        {
            return new CustomToolbarButtonViewModel(ButtonStyle.ICON_AND_CAPTION, Strings.BusinessCardPresenterConfigureActionTitle, CrossImage.FromResource("command_edit"),
                new AsyncCommand(ConfigureBusinessCardAsync));
        }

        /// <summary>
        /// Builds the complete card so the popup can offer every available value, with entries
        /// pre-selected from the stored options. Confirming, resetting or cancelling then decides
        /// what is stored. All failures are logged here and none reach the command.
        /// </summary>
        private async Task ConfigureBusinessCardAsync()
        {
            try
            {
                DataObjectLoadingResult loadingResult = await _lazyAddressCoreDataObjectResult.Value;
                if (loadingResult.CoreDataObject == null)
                {
                    await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, loadingResult.ErrorMessage);
                    return;
                }

                // A null card means the factory threw BusinessCardCreationException; other
                // exceptions fall through to the outer catch.
                BusinessCard businessCard = await CreateCompleteBusinessCardAsync(loadingResult.CoreDataObject);
                if (businessCard == null)
                {
                    await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                    return;
                }

                // Multi-select popup with an extra reset button and a cancel button, which map to
                // the result types handled below.
                ISelectorPopupBuilder<BusinessCardCreationOptionsSelectorItem, IReadOnlyCollection<BusinessCardCreationOptionsSelectorItem>> popup = _selectorPopupBuilderFactory.CreateMultiSelect<BusinessCardCreationOptionsSelectorItem>()
                    .WithCaption(Strings.BusinessCardPresenterConfigureActionTitle)
                    .WithButton(Strings.BusinessCardPresenterConfigureActionResetButton)
                    .WithCancelButton(Strings.CancelButtonCaption);

                BusinessCardCreationOptions currentOptions = GetBusinessCardCreationOptions();
                // Fields with no data are not offered at all. Single-field entries carry no value,
                // because their type alone sets the flag.
                void AddValue(BusinessCardCreationOptionsSelectorItemType type, string caption, string value, bool selected)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    popup.WithItem(caption, new BusinessCardCreationOptionsSelectorItem(type), selected, configurator => configurator.SetDescription(value));
                }

                AddValue(BusinessCardCreationOptionsSelectorItemType.CompanyName, businessCard.CompanyNameCaption, businessCard.CompanyName, currentOptions.IncludeCompanyName);
                AddValue(BusinessCardCreationOptionsSelectorItemType.Department, businessCard.DepartmentCaption, businessCard.Department, currentOptions.IncludeDepartment);
                AddValue(BusinessCardCreationOptionsSelectorItemType.Title, businessCard.TitleCaption, businessCard.Title, currentOptions.IncludeTitle);
                AddValue(BusinessCardCreationOptionsSelectorItemType.Birthday, businessCard.BirthdayCaption, GetBirthdayValue(businessCard), currentOptions.IncludeBirthday);

                // One-line description. For example, street "S", zip "Z", town "T", empty state
                // and country "C" give "S, Z T, C", because Combine drops the empty parts.
                string AddressFunc(BusinessCard.BusinessCardAddress address)
                {
                    return Combine(", ", address.Street, Combine(" ", address.ZipCode, address.Town), address.State, address.Country);
                }

                bool AddressSelectedFunc(BusinessCard.BusinessCardAddress address)
                {
                    return currentOptions.IncludedAddressTypes.Contains(address.Type);
                }

                // Entries are sorted by OrderAddress, and entries without a caption are skipped.
                // Each entry carries address.Type, so the stored option records the type, not the
                // individual address, and two addresses of the same type are indistinguishable in
                // it.
                void AddressAction(IEnumerable<BusinessCard.BusinessCardAddress> collection)
                {
                    foreach (BusinessCard.BusinessCardAddress address in collection.OrderBy(OrderAddress))
                    {
                        if (string.IsNullOrEmpty(address.Caption))
                        {
                            continue;
                        }

                        popup.WithItem(address.Caption, new BusinessCardCreationOptionsSelectorItem(BusinessCardCreationOptionsSelectorItemType.Address, address.Type), AddressSelectedFunc(address), configurator => configurator.SetDescription(AddressFunc(address)));
                    }
                }

                bool PhoneSelectedFunc(BusinessCard.BusinessCardPhone phone)
                {
                    return currentOptions.IncludedPhoneTypes.Contains(phone.Type);
                }

                void PhoneAction(IEnumerable<BusinessCard.BusinessCardPhone> collection)
                {
                    foreach (BusinessCard.BusinessCardPhone phone in collection.OrderBy(OrderPhone))
                    {
                        if (string.IsNullOrEmpty(phone.Caption))
                        {
                            continue;
                        }

                        popup.WithItem(phone.Caption, new BusinessCardCreationOptionsSelectorItem(BusinessCardCreationOptionsSelectorItemType.Phone, phone.Type), PhoneSelectedFunc(phone), configurator => configurator.SetDescription(phone.Number));
                    }
                }

                bool EmailSelectedFunc(BusinessCard.BusinessCardEmail email)
                {
                    return currentOptions.IncludedEmailTypes.Contains(email.Type);
                }

                void EmailAction(IEnumerable<BusinessCard.BusinessCardEmail> collection)
                {
                    foreach (BusinessCard.BusinessCardEmail email in collection.OrderBy(OrderEmail))
                    {
                        if (string.IsNullOrEmpty(email.Caption))
                        {
                            continue;
                        }

                        popup.WithItem(email.Caption, new BusinessCardCreationOptionsSelectorItem(BusinessCardCreationOptionsSelectorItemType.Email, email.Type), EmailSelectedFunc(email), configurator => configurator.SetDescription(email.Address));
                    }
                }

                bool UrlSelectedFunc(BusinessCard.BusinessCardUrl url)
                {
                    return currentOptions.IncludedUrlTypes.Contains(url.Type);
                }

                void UrlAction(IEnumerable<BusinessCard.BusinessCardUrl> collection)
                {
                    foreach (BusinessCard.BusinessCardUrl url in collection.OrderBy(OrderUrl))
                    {
                        if (string.IsNullOrEmpty(url.Caption))
                        {
                            continue;
                        }

                        popup.WithItem(url.Caption, new BusinessCardCreationOptionsSelectorItem(BusinessCardCreationOptionsSelectorItemType.Url, url.Type), UrlSelectedFunc(url), configurator => configurator.SetDescription(url.Address));
                    }
                }

                bool FaxSelectedFunc(BusinessCard.BusinessCardPhone fax)
                {
                    return currentOptions.IncludedFaxTypes.Contains(fax.Type);
                }

                // Faxes reuse the phone item type and the phone ordering, but their selection is
                // kept separately in IncludedFaxTypes.
                void FaxAction(IEnumerable<BusinessCard.BusinessCardPhone> collection)
                {
                    foreach (BusinessCard.BusinessCardPhone fax in collection.OrderBy(OrderPhone))
                    {
                        if (string.IsNullOrEmpty(fax.Caption))
                        {
                            continue;
                        }

                        popup.WithItem(fax.Caption, new BusinessCardCreationOptionsSelectorItem(BusinessCardCreationOptionsSelectorItemType.Fax, fax.Type), FaxSelectedFunc(fax), configurator => configurator.SetDescription(fax.Number));
                    }
                }

                // The popup lists the single fields first, then addresses, phones, emails, URLs
                // and faxes, in this order.
                AddressAction(businessCard.Addresses);
                PhoneAction(businessCard.PhoneNumbers);
                EmailAction(businessCard.Emails);
                UrlAction(businessCard.Urls);
                FaxAction(businessCard.FaxNumbers);

                SelectorPopupResult<IReadOnlyCollection<BusinessCardCreationOptionsSelectorItem>> result = await popup.Build().ShowAsync();
                // Cancelled leaves the stored options unchanged.
                switch (result.Type)
                {
                    case SelectorPopupResultType.Cancelled:
                        return;

                    // The reset button deletes the stored options, so later reads fall back to
                    // NoPrivateInformation. The page is then told to refresh.
                    case SelectorPopupResultType.ButtonSelected:
                        ClearBusinessCardCreationOptions();
                        await Invoke_Refresh();
                        break;

                    // Any other result is a confirmed selection: options are rebuilt from the
                    // selected entries only, so every unselected field becomes excluded.
                    default:
                        SetBusinessCardCreationOptions(CreateBusinessCardCreationOptions(result.Value));
                        await Invoke_Refresh();
                        break;
                }
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to edit business card", exception);
            }
        }

        /// <summary>
        /// The with expression copies the Complete options with the image turned off, which the
        /// popup does not need. Only BusinessCardCreationException is turned into null.
        /// </summary>
        private async Task<BusinessCard> CreateCompleteBusinessCardAsync(ICoreDataObject coreDataObject)
        {
            try
            {
                return await _businessCardFactory.CreateAsync(coreDataObject, BusinessCardCreationOptions.Complete with { IncludeImage = false });
            }
            catch (BusinessCardCreationException exception)
            {
                Logger.Error("Failed to edit business card", exception);
                return null;
            }
        }

        /// <summary>
        /// A flag is true when any selected entry has its type, and each list collects the values
        /// of all matching entries. For example, selecting CompanyName, Phone(Mobile) and
        /// Phone(Work) gives IncludeCompanyName true, IncludedPhoneTypes [Mobile, Work], and false
        /// or empty for everything else.
        /// </summary>
        private BusinessCardCreationOptions CreateBusinessCardCreationOptions(IReadOnlyCollection<BusinessCardCreationOptionsSelectorItem> selection)
        {
            bool Contains(BusinessCardCreationOptionsSelectorItemType type)
            {
                return selection.Any(item => item.Type == type);
            }

            T[] GetValues<T>(BusinessCardCreationOptionsSelectorItemType type)
            {
                return selection.Where(item => item.Type == type).Select(item => item.GetValue<T>()).ToArray();
            }

            return new BusinessCardCreationOptions
            {
                IncludeCompanyName = Contains(BusinessCardCreationOptionsSelectorItemType.CompanyName),
                IncludeDepartment = Contains(BusinessCardCreationOptionsSelectorItemType.Department),
                IncludeTitle = Contains(BusinessCardCreationOptionsSelectorItemType.Title),
                IncludeBirthday = Contains(BusinessCardCreationOptionsSelectorItemType.Birthday),
                IncludedAddressTypes = GetValues<BusinessCard.BusinessCardAddressType>(BusinessCardCreationOptionsSelectorItemType.Address),
                IncludedPhoneTypes = GetValues<BusinessCard.BusinessCardPhoneType>(BusinessCardCreationOptionsSelectorItemType.Phone),
                IncludedEmailTypes = GetValues<BusinessCard.BusinessCardEmailType>(BusinessCardCreationOptionsSelectorItemType.Email),
                IncludedUrlTypes = GetValues<BusinessCard.BusinessCardUrlType>(BusinessCardCreationOptionsSelectorItemType.Url),
                IncludedFaxTypes = GetValues<BusinessCard.BusinessCardPhoneType>(BusinessCardCreationOptionsSelectorItemType.Fax)
            };
        }

        /// <summary>
        /// Declared by command id only, so it needs no instance state; the command system resolves
        /// and runs it.
        /// </summary>
        private static ToolbarCommandButtonDefinition CreateNewFromBusinessCardCommand()
        {
            return new ToolbarCommandButtonDefinition
            {
                Command = new CommandProperty("smartdesign.address.new_from_businesscard", CommandStyle.Primary, null, new TranslationProperty(Strings.BusinessCardPresenterCreateContactLabel))
            };
        }

        private WidgetViewModel CreateShareBusinessCardCommand()
        {
            return new CustomToolbarButtonViewModel(ButtonStyle.ICON_AND_CAPTION, Strings.BusinessCardPresenterShareVCardCommandLabel,
                CrossImage.FromResource("command_contact_send"), new AsyncCommand(ShareBusinessCardAsync));
        }

        /// <summary>
        /// Runs the vCard export command on the loaded record with the stored options, so the
        /// shared vCard follows the same selection as the card on screen. A failed load shows its
        /// message in a dialog instead.
        /// </summary>
        private async Task ShareBusinessCardAsync()
        {
            DataObjectLoadingResult loadingResult = await _lazyAddressCoreDataObjectResult.Value;
            if (loadingResult.CoreDataObject == null)
            {
                await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, loadingResult.ErrorMessage);
                return;
            }

            await _commandHandlerFactory.ExecuteOnceAsync<ShareAddressAsVCardCommandHandler.ShareAddressAsVCardCommandParameters>("smartdesign.address.vcard_export", new CoreDataObjectCommandExecutionContext(loadingResult.CoreDataObject), parameters => parameters.BusinessCardCreationOptions = GetBusinessCardCreationOptions());
        }

        /// <summary>
        /// A missing or empty setting and unreadable JSON both yield NoPrivateInformation; a parse
        /// error is logged as well.
        /// </summary>
        private BusinessCardCreationOptions GetBusinessCardCreationOptions()
        {
            string json = _session.SettingStorage.Read<string>(KEY_BUSINESS_CARD_CREATION_OPTIONS, null);
            if (string.IsNullOrEmpty(json))
            {
                return BusinessCardCreationOptions.NoPrivateInformation;
            }

            try
            {
                return JsonConvert.DeserializeObject<BusinessCardCreationOptions>(json);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to read business card creation options", exception);
                return BusinessCardCreationOptions.NoPrivateInformation;
            }
        }

        /// <summary>
        /// If serializing or storing fails, the key is deleted so no stale options remain and reads
        /// fall back to the defaults.
        /// </summary>
        private void SetBusinessCardCreationOptions(BusinessCardCreationOptions options)
        {
            try
            {
                string json = JsonConvert.SerializeObject(options);
                _session.SettingStorage.Store(KEY_BUSINESS_CARD_CREATION_OPTIONS, json);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to store business card creation options", exception);
                ClearBusinessCardCreationOptions();
            }
        }

        private void ClearBusinessCardCreationOptions()
        {
            _session.SettingStorage.Delete(KEY_BUSINESS_CARD_CREATION_OPTIONS);
        }

        /// <summary>
        /// Returns the control at once and initializes it in the background. Until that finishes,
        /// _webViewChannel is null and every Invoke_ call returns without effect.
        /// </summary>
        private ICrossControl CreateWebView(ICrossControlFactory controlFactory)
        {
            ICrossWebViewControl webView = controlFactory.CreateWebView();
            InitializeWebViewAsync(webView).Forget();
            return webView;
        }

        /// <summary>
        /// Runs under the form's progress tracker. The channel is built bridged to this object, so
        /// its attributed handlers and invokers are reachable. It is attached to the web view
        /// before the Uri is set, so the page can use the bridge as soon as it loads.
        /// </summary>
        private async Task InitializeWebViewAsync(ICrossWebViewControl webView)
        {
            await _customForm.ProgressTracker.ExecuteAsync(async () =>
            {
                _webHostingSession = await _webHostingSessionFactory.CreateSessionAsync();
                _webViewChannel = _webViewChannelBuilderFactory.CreateBridged(this)
                    .AttachedToHostingSession(_webHostingSession)
                    .WithProgressTracker(_customForm?.ProgressTracker)
                    .Build();

                webView.Channel = _webViewChannel;
                // The root serves the WebContent resource folder next to this type; qrcode.svg is
                // added later as an exact-path route.
                _webHostingSession.MapFolder(WebPath.Root, new ResourceFolderWebRequestHandler(this.GetType(), "WebContent"));
                webView.Uri = _webHostingSession.ComposeUri(WebPath.FromPathSegments("index.html"));
            });
        }

        /// <summary>
        /// Posts no arguments under this method's name. Returns without effect before the channel
        /// exists or after unloading.
        /// </summary>
        [InvokesWebMethod("refresh")]
        public async Task Invoke_Refresh()
        {
            if (_webViewChannel == null)
            {
                return;
            }

            await _webViewChannel.WebBridge.PostAsync(_webViewChannel.WebBridge.CollectArgs(), "Invoke_Refresh");
        }

        /// <summary>
        /// The first call passes 1 to SetBrightness and keeps the returned session. The next call
        /// disposes it, as OnHidden and OnFormUnloading also do.
        /// </summary>
        [HandlesWebInvocation("toggleBrightness")]
        public void Handle_ToggleBrightness()
        {
            if (_displayBrightnessSession == null)
            {
                _displayBrightnessSession = _displayService.SetBrightness(1);
            }
            else
            {
                _displayBrightnessSession?.Dispose();
                _displayBrightnessSession = null;
            }
        }

        /// <summary>
        /// The token is the one received with the page's showBusinessCard call, echoed back with
        /// every reply that belongs to it.
        /// </summary>
        [InvokesWebMethod("showQrCode")]
        public async Task Invoke_ShowQrCode(int token, string url)
        {
            if (_webViewChannel == null)
            {
                return;
            }

            await _webViewChannel.WebBridge.PostAsync(_webViewChannel.WebBridge.CollectArgs(token, url), "Invoke_ShowQrCode");
        }

        [InvokesWebMethod("showMessage")]
        public async Task Invoke_ShowMessage(int token, string message)
        {
            if (_webViewChannel == null)
            {
                return;
            }
            
            await _webViewChannel.WebBridge.PostAsync(_webViewChannel.WebBridge.CollectArgs(token, message), "Invoke_ShowMessage");
        }

        [InvokesWebMethod("clearAddress")]
        public async Task Invoke_ClearAddress(int token)
        {
            if (_webViewChannel == null)
            {
                return;
            }

            await _webViewChannel.WebBridge.PostAsync(_webViewChannel.WebBridge.CollectArgs(token), "Invoke_ClearAddress");
        }

        /// <summary>
        /// An empty title is not sent at all.
        /// </summary>
        [InvokesWebMethod("addAddressTitle")]
        public async Task Invoke_AddAddressTitle(int token, string title, string subTitle)
        {
            if (_webViewChannel == null || string.IsNullOrEmpty(title))
            {
                return;
            }

            await _webViewChannel.WebBridge.PostAsync(_webViewChannel.WebBridge.CollectArgs(token, title, subTitle), "Invoke_AddAddressTitle");
        }

        /// <summary>
        /// Empty values are dropped here, so callers can pass absent fields without checking. The
        /// label may be null, as for the company line.
        /// </summary>
        [InvokesWebMethod("addAddressValue")]
        public async Task Invoke_AddAddressValue(int token, string label, string value)
        {
            if (_webViewChannel == null || string.IsNullOrEmpty(value))
            {
                return;
            }

            await _webViewChannel.WebBridge.PostAsync(_webViewChannel.WebBridge.CollectArgs(token, label, value), "Invoke_AddAddressValue");
        }

        /// <summary>
        /// Returns to the bridge at once. The work continues in the background, and its errors are
        /// reported to the page as a message carrying the same token.
        /// </summary>
        [HandlesWebInvocation("showBusinessCard")]
        public void Handle_ShowBusinessCard(int token)
        {
            ShowBusinessCardAsync(token).Forget();
        }

        /// <summary>
        /// Uses the stored options, unlike configure, which uses the complete set. The QR code is
        /// sent before the address lines. Offline-missing data and other errors each become a page
        /// message instead of an exception.
        /// </summary>
        private async Task ShowBusinessCardAsync(int token)
        {
            try
            {
                DataObjectLoadingResult loadingResult = await _lazyAddressCoreDataObjectResult.Value;
                if (loadingResult.CoreDataObject == null)
                {
                    await Invoke_ShowMessage(token, loadingResult.ErrorMessage);
                    return;
                }

                BusinessCard businessCard = await _businessCardFactory.CreateAsync(loadingResult.CoreDataObject, GetBusinessCardCreationOptions());

                await ShowVCardQrCodeAsync(token, businessCard);
                await ShowAddressInformationAsync(token, businessCard);
            }
            catch (OfflineNotFoundException)
            {
                await Invoke_ShowMessage(token, Strings.BusinessCardPresenterAddressRecordNotAvailableOfflineErrorMessage);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed to show business card", exception);
                await Invoke_ShowMessage(token, Strings.BusinessCardPresenterDataCouldNotBeLoadedErrorMessage);
            }
        }

        /// <summary>
        /// The vCard text is rendered to SVG and served at qrcode.svg. Existing GET handlers for
        /// that path are removed first, so each display replaces the previous code instead of
        /// adding a route. The relative path is then sent to the page.
        /// </summary>
        private async Task ShowVCardQrCodeAsync(int token, BusinessCard businessCard)
        {
            if (_webHostingSession == null)
            {
                return;
            }

            string vCard = await _vCardCreator.CreateAsync(businessCard);
            BarcodeSvg barcode = _barcodeGenerator.Generate(vCard);

            WebPath path = WebPath.FromPathSegments("qrcode.svg");
            _webHostingSession.UnregisterHandlers("GET", path);
            _webHostingSession.RegisterHandler("GET", path, WebDynamicRouteType.ExactPath, new BarcodeSvgWebRequestHandler(barcode));

            await Invoke_ShowQrCode(token, path.ToString());
        }

        /// <summary>
        /// The page's list is cleared before the lines are appended. For example, first name "A"
        /// and last name "B" with empty prefixes give the title "A B". Company and department are
        /// joined with an HTML line break and skipped if both are empty.
        /// </summary>
        private async Task ShowAddressInformationAsync(int token, BusinessCard businessCard)
        {
            await Invoke_ClearAddress(token);

            await Invoke_AddAddressTitle(token, Combine(" ", businessCard.HonorificPrefix, businessCard.FirstName, businessCard.LastNamePrefix, businessCard.LastName), businessCard.Title);
            await Invoke_AddAddressValue(token, null, Combine("<br />", businessCard.CompanyName, businessCard.Department));

            await Invoke_AddAddressValue(token, businessCard.BirthdayCaption, GetBirthdayValue(businessCard));

            // Uses the same ordering and caption filter as the popup, so the page lists entries in
            // the order they were offered.
            async Task AddCollectionAsync<T>(IEnumerable<T> values, Func<T, int> orderFunc, Func<T, string> valueFunc) where T : BusinessCard.BusinessCardItem
            {
                foreach (T value in values.OrderBy(orderFunc))
                {
                    if (!string.IsNullOrEmpty(value.Caption))
                    {
                        await Invoke_AddAddressValue(token, value.Caption, valueFunc(value));
                    }
                }
            }

            await AddCollectionAsync(businessCard.Addresses, OrderAddress, address => Combine("<br />", address.Street, Combine(" ", address.ZipCode, address.Town), address.State, address.Country));
            await AddCollectionAsync(businessCard.PhoneNumbers, OrderPhone, phone => phone.Number);
            await AddCollectionAsync(businessCard.Emails, OrderEmail, phone => phone.Address);
            await AddCollectionAsync(businessCard.Urls, OrderUrl, phone => phone.Address);
            await AddCollectionAsync(businessCard.FaxNumbers, OrderPhone, phone => phone.Number);
        }

        /// <summary>
        /// Only an exact yyyy-MM-dd date, parsed with the invariant culture, is reformatted as a
        /// short date without relative formatting. For example, "2000-01-31" is reformatted, while
        /// "31.01.2000" or any other text is returned unchanged. Null or empty input comes back as
        /// is and is later skipped by callers.
        /// </summary>
        private string GetBirthdayValue(BusinessCard businessCard)
        {
            if (string.IsNullOrEmpty(businessCard.Birthday) || 
                !DateTime.TryParseExact(businessCard.Birthday, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime birthday))
            {
                return businessCard.Birthday;
            }

            return _dateFormatter.FormatDateTime(birthday, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, allowRelativeFormatting: false);
        }

        /// <summary>
        /// Null and empty parts are dropped before joining, and the result is trimmed. For example,
        /// Combine(", ", "a", "", null, "b") gives "a, b". Whitespace-only parts are kept but then
        /// trimmed away at the ends, and if every part is empty the result is "".
        /// </summary>
        private string Combine(string separator, params string[] values)
        {
            return string.Join(separator, values.Where(value => !string.IsNullOrEmpty(value))).Trim();
        }

        /// <summary>
        /// Sort keys: Work 1, Home 2, anything else 3. OrderBy is stable, so entries with equal
        /// keys keep their original order.
        /// </summary>
        private int OrderAddress(BusinessCard.BusinessCardAddress address)
        {
            switch (address.Type)
            {
                case BusinessCard.BusinessCardAddressType.Work:
                    return 1;
                case BusinessCard.BusinessCardAddressType.Home:
                    return 2;
                default:
                    return 3;
            }
        }

        /// <summary>
        /// Mobile first, then Work and Home, then the rest; faxes use this ordering too.
        /// </summary>
        private int OrderPhone(BusinessCard.BusinessCardPhone phoneNumber)
        {
            switch (phoneNumber.Type)
            {
                case BusinessCard.BusinessCardPhoneType.Mobile:
                    return 1;
                case BusinessCard.BusinessCardPhoneType.Work:
                    return 2;
                case BusinessCard.BusinessCardPhoneType.Home:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Default comes first, then Work and Home, then the rest.
        /// </summary>
        private int OrderEmail(BusinessCard.BusinessCardEmail email)
        {
            switch (email.Type)
            {
                case BusinessCard.BusinessCardEmailType.Default:
                    return 1;
                case BusinessCard.BusinessCardEmailType.Work:
                    return 2;
                case BusinessCard.BusinessCardEmailType.Home:
                    return 3;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// Work before Home; every other type sorts last in its original order.
        /// </summary>
        private int OrderUrl(BusinessCard.BusinessCardUrl url)
        {
            switch (url.Type)
            {
                case BusinessCard.BusinessCardUrlType.Work:
                    return 1;
                case BusinessCard.BusinessCardUrlType.Home:
                    return 2;
                default:
                    return 3;
            }
        }
    }
}
