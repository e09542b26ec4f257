/*
 * Displays a report either as a web page or as a PDF rendered page by page into PNG images.
 * Binding drives it: setting Url loads that address in the web view, while setting ArchiveFile
 * opens a local .html file directly or starts the PDF path. The PDF path adds navigation controls,
 * opens a PdfRenderer over the file, and renders page 0. Each page is drawn to a bitmap, saved as
 * a PNG next to the PDF, and shown through a small generated HTML page in the same web view.
 * _currentPage and _pdfRenderer are shared state for navigation, and they are released when the
 * view leaves the window.
 */
namespace DorvaLin.Android.Core.Views.Widget.Report;

using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using VelreRa.Extensions;
using VelreRa.Storage;
using Cirrious.MvvmCross.Binding.BindingContext;
using System;
using System.IO;
using System.Threading.Tasks;
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Graphics.Pdf;
using global::Android.OS;
using global::Android.Util;
using global::Android.Views;
using global::Android.Webkit;
using global::Android.Widget;

public sealed class ReportViewerView : BindingOwnerRelativeLayout, IScrollableWidgetView
{
    private WebView _webView;
    private PdfRenderer _pdfRenderer;
    private TextView _pageCounter;
    private ImageView _previousButton;
    private ImageView _nextButton;

    private ParcelFileDescriptor _fileDescriptor;
    private PdfRenderer.Page _currentPage;
    /// <summary>
    /// Caps the screen width used for scaling, so very wide displays do not produce oversized page
    /// bitmaps.
    /// </summary>
    private const int MAXIMUM_WIDTH_PIXELS = 1920;
    /// <summary>
    /// Renders above screen resolution so zooming in the web view stays sharp.
    /// </summary>
    private const float PDF_SCALE_FACTOR = 1.4f;

    private Uri _url;

    public Uri Url
    {
        get { return this._url; }

        set
        {
            this._url = value;

            // A null Url leaves the current content in place instead of clearing it.
            if (value != null)
            {
                this._webView?.LoadUrl(this._url.AbsoluteUri);
            }
        }
    }

    private ICrossPlatformFile _archiveFile;

    public ICrossPlatformFile ArchiveFile
    {
        get { return this._archiveFile; }

        set
        {
            this._archiveFile = value;

            // A null file is ignored; files that are neither .html nor .pdf are also ignored by
            // OpenLocalFile.
            if (value != null)
            {
                this.OpenLocalFile(value);
            }
        }
    }

    public ReportViewerView(Context context) : base(context)
    {
        Inflate(context, Resource.Layout.Widget_Report_Viewer, this);
        InitializeWebView();
    }

    private void InitializeWebView()
    {
        this._webView = this.FindViewById<WebView>(Resource.Id.webView);
        this._webView.Settings.JavaScriptEnabled = true;
        this._webView.Settings.BuiltInZoomControls = true;
        this._webView.Settings.DisplayZoomControls = false;
        this._webView.Settings.UseWideViewPort = true;
        this._webView.Settings.LoadWithOverviewMode = true;
        // File pages may load local files, such as the page PNGs, but scripts in them may not read
        // other file or web origins.
        this._webView.Settings.AllowFileAccessFromFileURLs = false;
        this._webView.Settings.AllowUniversalAccessFromFileURLs = false;
        this._webView.Settings.AllowFileAccess = true;
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
        this.BindingContext = new Cirrious.MvvmCross.Binding.BindingContext.MvxBindingContext(viewModel);
        var bindingSet = this.CreateBindingSet<ReportViewerView, ReportViewerViewModel>();
#pragma warning disable MA0097 // A class that implements IComparable<T> or overrides Equals or the comparison operators should do so correctly
        bindingSet.Bind(this).For(t => t.ArchiveFile).To((ReportViewerViewModel vm) => vm.ArchiveFile).OneWay();
        bindingSet.Bind(this).For(t => t.Url).To((ReportViewerViewModel vm) => vm.Uri).OneWay();
#pragma warning restore MA0097 // A class that implements IComparable<T> or overrides Equals or the comparison operators should do so correctly
        bindingSet.Apply();
    }

    private void OpenLocalFile(ICrossPlatformFile file)
    {
        // Extension checks ignore case, so "REPORT.PDF" takes the PDF path.
        if (file.Path.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase))
        {
            this._webView.LoadUrl("file://" + file.Path);
        }
        else if (file.Path.EndsWith(".pdf", StringComparison.InvariantCultureIgnoreCase))
        {
            this.ShowPdfOnAndroidLollipopOrHigherAsync(file).Forget();
        }
    }

    private async Task ShowPdfOnAndroidLollipopOrHigherAsync(ICrossPlatformFile file)
    {
        this.InitializePdfViewerUiItems();
        this.RegisterPageNavigationEvents();
        this.OpenPdfRenderer(file);
        // Always starts at the first page; later pages come only from the navigation buttons.
        await this.ShowPageAsync(file, 0);
    }

    private void InitializePdfViewerUiItems()
    {
        // Inflated without a parent and then added, so the buttons are found by searching this
        // layout's whole tree.
        var itemsView = this.LayoutInflater.Inflate(Resource.Layout.Widget_Report_Pdf_Viewer_Items, null);
        this.AddView(itemsView);

        this._previousButton = this.FindViewById<ImageView>(Resource.Id.previousButton);
        this._nextButton = this.FindViewById<ImageView>(Resource.Id.nextButton);
        this._pageCounter = this.FindViewById<TextView>(Resource.Id.pageCounter);
    }

    private void RegisterPageNavigationEvents()
    {
        if (this._nextButton != null)
        {
            this._nextButton.Click += this.ShowNextPage;
        }

        if (this._previousButton != null)
        {
            this._previousButton.Click += this.ShowPreviousPage;
        }
    }

    private void OpenPdfRenderer(ICrossPlatformFile file)
    {
        this._fileDescriptor = ParcelFileDescriptor.Open(new Java.IO.File(file.Path), ParcelFileMode.ReadOnly);
        this._pdfRenderer = new PdfRenderer(this._fileDescriptor);
    }

    private void ShowNextPage(object sender, EventArgs e)
    {
        this.ShowPageAsync(this.ArchiveFile, this._currentPage.Index + 1).Forget();
    }

    private void ShowPreviousPage(object sender, EventArgs e)
    {
        this.ShowPageAsync(this.ArchiveFile, this._currentPage.Index - 1).Forget();
    }

    private async Task ShowPageAsync(ICrossPlatformFile pdfFile, int pageIndex)
    {
        // Stops past the last page: with 5 pages, index 5 gives 6 > 5 and nothing is rendered.
        if (pageIndex + 1 > this._pdfRenderer.PageCount)
        {
            return;
        }

        await this.RenderPageAsync(pdfFile, pageIndex);
        // The UI updates are posted to the main thread, whatever thread the awaited render resumed
        // on.
        MainThreadDispatcher.InvokeStatic(() =>
        {
            this.UpdateNavigationButtonsVisibility();
            this.UpdatePageCounter();
        });
    }

    private async Task RenderPageAsync(ICrossPlatformFile pdfFile, int pageNumber)
    {
        var imageFile = await this.RenderPdfPageToImageFileAsync(pdfFile, pageNumber);
        var html = this.GenerateHtmlPdfViewer(imageFile);
        this._webView.LoadDataWithBaseURL("file://" + pdfFile.Folder.Path, html, "text/html", "UTF-8", "");
    }

    private async Task<ICrossPlatformFile> RenderPdfPageToImageFileAsync(ICrossPlatformFile pdfFile, int pageNumber)
    {
        // Each page maps to one image name in the PDF's folder, e.g. "report.pdf" page 2 becomes
        // "report-2.png".
        var imageFileName = $"{System.IO.Path.GetFileNameWithoutExtension(pdfFile.Name)}-{pageNumber}.png";

        var pageImageFile = pdfFile.Folder.GetFile(imageFileName);
        // The page is kept in _currentPage because the navigation and counter code later read its
        // Index.
        this._currentPage = this._pdfRenderer.OpenPage(pageNumber);

        using (var stream = this.RenderPdfToBitmapStream(this._currentPage))
        {
            await pageImageFile.WriteStreamAsync(stream);
        }

        // PdfRenderer allows only one open page at a time, so the page must be closed before the
        // next OpenPage.
        this._currentPage.Close();
        return pageImageFile;
    }

    private Stream RenderPdfToBitmapStream(PdfRenderer.Page page)
    {
        var stream = new MemoryStream();
        var bitmap = this.CreateBitmapFromPdfPage(page);
        page.Render(bitmap, null, null, PdfRenderMode.ForDisplay);
        // PNG is lossless, so the quality argument 0 does not lower image quality.
        bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);
        bitmap.Recycle();
        // The stream is rewound so the caller writes the whole image rather than nothing.
        stream.Position = 0;

        return stream;
    }

    private Bitmap CreateBitmapFromPdfPage(PdfRenderer.Page page)
    {
        // With a 1080-pixel screen and a 612-point-wide page, scale is 1080/612 × 1.4 ≈ 2.47. That
        // gives a bitmap of about 1512 × 1956 for a 612 × 792 page.
        var scale = (float)System.Math.Min(this.Resources.DisplayMetrics.WidthPixels,
                        MAXIMUM_WIDTH_PIXELS) / page.Width * PDF_SCALE_FACTOR;

        var width = (int)(page.Width * scale);
        var height = (int)(page.Height * scale);

        return Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
    }

    private string GenerateHtmlPdfViewer(ICrossPlatformFile file)
    {
        string htmlBodyStart = @"<html><body>";
        string htmlBodyContent = @"<img src=""file://" + file.Path + @""" style=""width:100%""/>";
        string htmlBodyEnd = @"</body></html>";
        return string.Concat(htmlBodyStart, htmlBodyContent, htmlBodyEnd);
    }

    private void UpdatePageCounter()
    {
        // Index is zero-based, so the first of 5 pages shows "1/5".
        this._pageCounter.Text = (this._currentPage.Index + 1).ToString() + "/" + this._pdfRenderer.PageCount.ToString();
    }

    private void UpdateNavigationButtonsVisibility()
    {
        // On the first page, 1 > 1 is false and Previous is hidden; on the last page, Next is
        // hidden.
        this._previousButton.Visibility = CalculateVisibility(this._currentPage.Index + 1 > 1);
        this._nextButton.Visibility = CalculateVisibility(this._currentPage.Index + 1 < this._pdfRenderer.PageCount);
    }

    protected override void OnDetachedFromWindow()
    {
        base.OnDetachedFromWindow();
        // Releases the renderer and file handle and detaches the click handlers, so the buttons no
        // longer reference this view.
        this.ClosePdfRenderer();
        this.UnregisterPageNavigationEvents();
    }

    private void ClosePdfRenderer()
    {
        this._fileDescriptor?.Close();
        this._pdfRenderer?.Close();
    }

    private void UnregisterPageNavigationEvents()
    {
        if (this._nextButton != null)
        {
            this._nextButton.Click -= this.ShowNextPage;
        }

        if (this._previousButton != null)
        {
            this._previousButton.Click -= this.ShowPreviousPage;
        }
    }

    private static ViewStates CalculateVisibility(bool isVisible)
    {
        // Gone rather than Invisible, so a hidden button takes no space in the layout.
        return isVisible ? ViewStates.Visible : ViewStates.Gone;
    }
}
