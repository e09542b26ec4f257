/*
 * Shows a document page by page inside a locally hosted web view and lets the user place, move and
 * delete signatures on it, then writes those signatures into a target file. CreateContent builds
 * the header and a web view, and a background setup starts a hosting session. That session serves
 * the static web app and the page and signature images, and wires a bridged channel so script
 * calls reach the Handle_ methods. Those methods track the current page and edit signatures held
 * in a shared SignableDocument, and the Invoke_ methods push page and signature descriptions back
 * to the script. Saving replays every signature through a document annotator into the target file,
 * and OnUnload disposes the session and channel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.Annotator;
using DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing.SignaturePad;
using DorvaLin.Core.Framework.Common.Controls;
using DorvaLin.Core.Framework.Common.Controls.Header;
using DorvaLin.Core.Framework.Common.Controls.Web;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Pages;
using DorvaLin.Core.Framework.Common.Web.Hosting;
using DorvaLin.Core.Framework.Common.Web.Hosting.Handler;
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Routing;
using DorvaLin.Core.Framework.Common.Web.Interop;
using DorvaLin.Core.Framework.Common.Web.Interop.Bridge;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;


namespace DorvaLin.Core.DSL.ViewModel.Features.Documents.Signing
{
   /// <summary>
   /// A page with its own content, made of a header with cancel, sign and save actions above a web
   /// view that fills the rest.
   /// </summary>
   public class DocumentSigningPage : CrossPage, ICrossPageWithControlContent
   {
      private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
      private readonly IWebHostingSessionFactory _webHostingSessionFactory;
      private readonly ICrossControlFactory _crossControlFactory;
      private readonly IWindowManager _windowManager;
      private readonly ICrossSignaturePadControlFactory _crossSignaturePadControlFactory;
      private readonly IPopupViewModelFactory _popupViewModelFactory;
      private readonly ICrossDocumentAnnotatorFactory _crossDocumentAnnotatorFactory;
      private readonly ICrossDocument _crossDocument;
      private readonly ICrossPlatformFile _targetFile;
      private readonly SignableDocument _signableDocument;
      private readonly IDeviceInfoProvider _deviceInfoProvider;

      private ICrossHeaderControl _header;
      private IBridgedWebViewChannel _channel;
      private IWebHostingSession _webHostingSession;
      /// <summary>
      /// Zero-based index of the page last sent to the web view; it starts at 0, so signature edits
      /// before any page is opened act on page 0.
      /// </summary>
      private int _currentPage;

      /// <summary>
      /// Optional callbacks set through the fluent With methods; when null, the matching step is
      /// skipped.
      /// </summary>
      private System.Func<Task> _saveAction;
      private System.Func<Task> _cancelAction;

      private static readonly ILogger Logger = LogManager.Get<DocumentSigningPage>();

      public DocumentSigningPage(IWebViewChannelBuilderFactory webViewChannelBuilderFactory, IWebHostingSessionFactory webHostingSessionFactory, ICrossControlFactory crossControlFactory, IWindowManager windowManager, ICrossSignaturePadControlFactory crossSignaturePadControlFactory, IPopupViewModelFactory popupViewModelFactory, IDeviceInfoProvider deviceInfoProvider, ICrossDocumentAnnotatorFactory crossDocumentAnnotatorFactory, ICrossDocument crossDocument, ICrossPlatformFile targetFile)
      {
         _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
         _webHostingSessionFactory = webHostingSessionFactory;
         _crossControlFactory = crossControlFactory;
         _windowManager = windowManager;
         _crossSignaturePadControlFactory = crossSignaturePadControlFactory;
         _popupViewModelFactory = popupViewModelFactory;
         _crossDocumentAnnotatorFactory = crossDocumentAnnotatorFactory;
         _crossDocument = crossDocument;
         _targetFile = targetFile;

         // This single instance is shared by the image request handler, the signature edits and
         // SaveAsync, so all of them see the same signature state.
         _signableDocument = new SignableDocument(crossDocument);
         _deviceInfoProvider = deviceInfoProvider;
      }

      public DocumentSigningPage WithSaveAction(System.Func<Task> saveAction)
      {
         _saveAction = saveAction;
         return this;
      }

      public DocumentSigningPage WithCancelAction(System.Func<Task> cancelAction)
      {
         _cancelAction = cancelAction;
         return this;
      }

      /// <summary>
      /// The header wraps to its own height and the web view fills the remaining space.
      /// CreateHeader also stores _header, which OnProgressBarChanged and OnUnload rely on.
      /// </summary>
      public IEnumerable<CrossPageElement> CreateContent()
      {
         yield return new CrossPageElement(CreateHeader(), CrossPageElementSizing.Wrap);

         yield return new CrossPageElement(CreateWebView(), CrossPageElementSizing.Fill);
      }

      private ICrossWebViewControl CreateWebView()
      {
         var webView = _crossControlFactory.CreateWebView();

         // Not awaited, so the control is returned at once and only receives its channel and Uri
         // once the hosting session exists.
         SetupWebserverAsync(webView).Forget();

         return webView;
      }

      private async Task SetupWebserverAsync(ICrossWebViewControl webView)
      {
         ProgressTracker?.Start();

         try
         {
            // ConfigureAwait(true) resumes on the captured context, so the control property
            // assignments below run where the setup started.
            _webHostingSession = await _webHostingSessionFactory.CreateSessionAsync()
                                                                 .ConfigureAwait(true);

            _channel = _webViewChannelBuilderFactory.CreateBridged(this)
                                                    .AttachedToHostingSession(_webHostingSession)
                                                    .WithProgressTracker(ProgressTracker)
                                                    .Build();

            // The site root serves the web app from the WebContent resource folder tied to this
            // type.
            _webHostingSession.MapFolder(WebPath.Root, new ResourceFolderWebRequestHandler(typeof(DocumentSigningPage), @"WebContent"));
            
            // GET requests for "pages" and everything below it go to the document handler,
            // matching the "pages/{index}" and "pages/{index}/signatures/{id}" image paths built
            // further down.
            _webHostingSession.RegisterHandler("GET", WebPath.FromPathSegments("pages"), WebDynamicRouteType.ExactAndSubPaths, new SignableDocumentRequestHandler(_signableDocument));

            // The channel is attached before the Uri is set, so the bridge is in place before the
            // web content starts loading.
            webView.Channel = _channel;
            webView.Uri = _webHostingSession.ComposeUri(WebPath.Root);
         }
         finally
         {
            // Finish runs even if session creation throws, keeping it paired with Start.
            ProgressTracker?.Finish();
         }
      }

      private ICrossHeaderControl CreateHeader()
      {
         _header = _crossControlFactory.CreateHeader();
         _header.Title = Strings.DocumentSigningViewerTitle;

         _header.LeftActions = new[]
         {
            new StandardHeaderTextActionItem(Strings.CancelButtonCaption, Close)
         };
         _header.RightActions = new ICrossHeaderActionItem[]
         {
            new StandardHeaderIconActionItem(CrossImage.FromResource("command_sign"), OpenSigningPad),
            new StandardHeaderDefaultActionItem(Strings.DocumentSigningSaveButton, Save)
         };

         // The progress bar may not exist yet; OnProgressBarChanged copies later values onto the
         // header.
         _header.ProgressBar = ProgressBar;

         return _header;
      }

      protected override void OnProgressBarChanged()
      {
         // _header is null before CreateContent and after OnUnload.
         if (_header != null)
         {
            _header.ProgressBar = ProgressBar;
         }

         base.OnProgressBarChanged();
      }

      internal void OpenSigningPad()
      {
         // Phones show the signature pad as a full page, and other devices show it as a dialog
         // popup; the pad receives the negated phone flag.
         var isPhone = _deviceInfoProvider.IsPhoneDevice;

         var page = new SignaturePadPage(_crossSignaturePadControlFactory, _crossControlFactory, !isPhone)
            .OnApply(OnApplySignature);

         if (isPhone)
         {
            _windowManager.ShowPage(page);
         }
         else
         {
            _windowManager.ShowPopup(_popupViewModelFactory.CreateFromPage(page, PopupStyle.Dialog));
         }
      }

      private void OnApplySignature(CrossSignature signature)
      {
         // Each applied signature gets a fresh string id, which serves as its lookup key and as
         // part of its image URL.
         AddSignatureAsync(new DocumentSignature((string)LorleRix.DomainEntity.GUID.Generate(), signature))
            .Forget();
      }

      private void Save()
      {
         SaveAsync()
            .Forget();
      }

      /// <summary>
      /// Any failure while annotating, saving or running the save callback shows an error dialog
      /// and is logged; RequestClose is then skipped, so the page stays open.
      /// </summary>
      internal async Task SaveAsync()
      {
         try
         {
            ProgressTracker?.Start();

            using (var annotator = _crossDocumentAnnotatorFactory.Create(_crossDocument))
            {
               // Only pages holding signatures are visited, and each signature is added with its
               // page's index.
               foreach (var page in _signableDocument.SignedPages)
               {
                  var signatures = page.GetSignatures();
                  foreach (var signature in signatures)
                  {
                     await annotator.AddSignatureAsync(page.PageIndex, signature);
                  }
               }

               await annotator.SaveAsync(_targetFile);

               // The caller's save callback runs only after the file has been written.
               if (_saveAction != null)
               {
                  await _saveAction.Invoke();
               }

               // The close request is made inside the using block, before the annotator is
               // disposed.
               RequestClose();
            }
         }
         catch (System.Exception e)
         {
            _windowManager.ShowDialog(Strings.ErrorTitle, Strings.ErrorMessageSaveFailed);
            Logger.Error("Failed annotating the document.", e);
         }
         finally
         {
            ProgressTracker?.Finish();
         }
      }

      /// <summary>
      /// The page is closed first; the cancel callback then starts without being awaited.
      /// </summary>
      internal void Close()
      {
         RequestClose();

         _cancelAction?.Invoke().Forget();
      }

      /// <summary>
      /// Disposes the session and the channel, then detaches the header actions, whose delegates
      /// point back at this page.
      /// </summary>
      public override void OnUnload()
      {
         _webHostingSession?.Dispose();
         _channel?.Dispose();

         _webHostingSession = null;
         _channel = null;

         if (_header != null)
         {
            _header.LeftActions = null;
            _header.RightActions = null;

            _header = null;
         }

         base.OnUnload();
      }

      /// <summary>
      /// Each web handler starts its async work without awaiting it, so the bridge call returns at
      /// once.
      /// </summary>
      [HandlesWebInvocation("initialized")]
      public void Handle_Initialized()
      {
         InitializeAsync().Forget();
      }

      [HandlesWebInvocation("nextPage")]
      public void Handle_NextPage()
      {
         OpenNextPageAsync().Forget();
      }

      [HandlesWebInvocation("previousPage")]
      public void Handle_PreviousPage()
      {
         OpenPreviousPageAsync().Forget();
      }

      [HandlesWebInvocation("updateSignature")]
      public void Handle_UpdateSignature(string id, double x, double y, double width, double height)
      {
         // The script's x and y become the rectangle's Left and Top.
         UpdateSignatureAsync(id, new CrossRect(x, y, width, height)).Forget();
      }

      [HandlesWebInvocation("deleteSignature")]
      public void Handle_DeleteSignature(string id)
      {
         DeleteSignatureAsync(id)
            .Forget();
      }

      internal async Task InitializeAsync()
      {
         await OpenPageAsync(0);
      }

      internal async Task OpenNextPageAsync()
      {
         // With _currentPage at 2 this requests page 3; on the last page the index is out of range
         // and OpenPageAsync does nothing.
         await OpenPageAsync(_currentPage + 1);
      }

      internal async Task OpenPreviousPageAsync()
      {
         await OpenPageAsync(_currentPage - 1);
      }

      internal async Task OpenPageAsync(int index)
      {
         ProgressTracker?.Start();

         try
         {
            var totalPages = await _signableDocument.GetPageCountAsync();

            // For a 5-page document, index -1 or 5 is skipped silently and _currentPage keeps its
            // value.
            if (index >= 0 && index < totalPages)
            {
               var page = await GetPageAsync(index);

               await Invoke_SetPage(CreatePageDescription(totalPages, page));

               // The index is stored only after the web view accepted the page, so a failed load
               // leaves the previous page current.
               _currentPage = index;
            }
         }
         catch (System.Exception e)
         {
            // Page load failures are shown to the user as a dialog and logged with the requested
            // index.
            _windowManager.ShowDialog(Strings.ErrorTitle, Strings.DocumentSigningPageLoadingFailedErrorMessage);
            Logger.Error($"Failed opening document page: {index}", e);
         }
         finally
         {
            ProgressTracker?.Finish();
         }
      }

      internal async Task UpdateSignatureAsync(string id, CrossRect rect)
      {
         var page = await GetCurrentPageAsync();
         // An id not found on the current page is ignored.
         if (page.TryGetSignature(id, out var signature))
         {
            signature.Rect = rect;
         }
      }

      internal async Task DeleteSignatureAsync(string id)
      {
         var page = await GetCurrentPageAsync();
         page.RemoveSignature(id);
      }

      internal async Task AddSignatureAsync(DocumentSignature signature)
      {
         // A new signature always lands on the page current when it is applied, and is then pushed
         // to the web view.
         var page = await GetCurrentPageAsync();
         page.AddSignature(signature);

         await Invoke_AddSignature(CreateSignatureDescription(page.PageIndex, signature));
      }

      /// <summary>
      /// Both lookups go through the shared SignableDocument, so edits made on the returned page
      /// persist for saving.
      /// </summary>
      private async Task<SignableDocumentPage> GetCurrentPageAsync()
      {
         return await GetPageAsync(_currentPage);
      }

      private async Task<SignableDocumentPage> GetPageAsync(int index)
      {
         return await _signableDocument.GetPageAsync(index);
      }

      [InvokesWebMethod("addSignature")]
      public async Task Invoke_AddSignature(IDictionary<string, object> signatureDefinition)
      {
         // Both Invoke_ methods need the channel that SetupWebserverAsync creates.
         await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(signatureDefinition));
      }

      [InvokesWebMethod("setPage")]
      public async Task Invoke_SetPage(IDictionary<string, object> pageDefinition)
      {
         await _channel.WebBridge.PostAsync(_channel.WebBridge.CollectArgs(pageDefinition));
      }

      /// <summary>
      /// For page 2 of 5 this yields index 2, totalPages 5, image "pages/2", and a signatures array
      /// built from that page's signatures.
      /// </summary>
      private Dictionary<string, object> CreatePageDescription(int totalPages, SignableDocumentPage page)
      {
         var description = new Dictionary<string, object>
         {
            ["index"] = page.PageIndex,
            ["totalPages"] = totalPages,
            ["image"] = $@"pages/{page.PageIndex}"
         };

         var signatures = page.GetSignatures()
                              .Select(signature => CreateSignatureDescription(page.PageIndex, signature));

         // ToArray turns the lazy Select into a concrete array before it is posted.
         description["signatures"] = signatures.ToArray();

         return description;
      }

      private Dictionary<string, object> CreateSignatureDescription(int pageIndex, DocumentSignature signature)
      {
         var description = new Dictionary<string, object>
         {
            ["id"] = signature.Id,
            ["image"] = $@"pages/{pageIndex}/signatures/{signature.Id}"
         };

         // Position and size are added only when a rectangle is set; a signature without one is
         // sent with just its id and image.
         if (signature.Rect.HasValue)
         {
            description["x"] = signature.Rect.Value.Left;
            description["y"] = signature.Rect.Value.Top;
            description["width"] = signature.Rect.Value.Width;
            description["height"] = signature.Rect.Value.Height;
         }

         return description;
      }
   }
}
