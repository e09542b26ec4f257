/*
 * Reads the bundled license HTML page from the platform core assembly and exposes it as
 * ResourceHtmlText when content is initialized, with JavaScript enabled and no URL interceptor.
 * The assembly repository is injected in the constructor and used only during that initialization.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Base.Interface;
using VelreRa.Extensions;
using DorvaLin.Core.Framework.Context;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
  public sealed class LicenseHtmlViewModel : WebViewModelBase<IUrlTemplateComponentDefinition>, IHtmlFrameViewModel
  {
    /// <summary>
    /// The page is looked up by this name in the platform core assembly only.
    /// </summary>
    private const string LICENSE_RESOURCE_NAME = "LicenseInformationWebsite.html";
    private readonly IAssemblyRepository       _assemblyRepository;
    private          string                    _resourceHtmlText;

    public string ResourceHtmlText
    {
      get => _resourceHtmlText;
      private set
      {
        _resourceHtmlText = value;
        // Raising the change notification lets a bound view pick up the HTML after initialization
        // sets it.
        OnPropertyChanged();
      }
    }

    public bool JavaScriptEnabled { get; } = true;

    public WebViewUrlInterceptor UrlInterceptor => null;

    public LicenseHtmlViewModel(IWebViewSecurityProvider webViewSecurityProvider, IMainThreadDispatcher mainThreadDispatcher, IAssemblyRepository assemblyRepository) : base(webViewSecurityProvider, mainThreadDispatcher)
    {
      _assemblyRepository = assemblyRepository;
    }

    /// <summary>
    /// The page comes from a bundled resource rather than a URL, so no startup URL is set.
    /// </summary>
    protected override Task InitializeContentAsync(IContext context)
    {
      SetHtmlTextFromResource();
      // The resource is read synchronously, so the returned task has already completed.
      return Task.FromResult(true);
    }

    private void SetHtmlTextFromResource()
    {
      var iStream = _assemblyRepository.PlatformCoreAssembly.FindAndReadResourceStream(LICENSE_RESOURCE_NAME);
      // If the resource is not found, ResourceHtmlText becomes null instead of throwing.
      ResourceHtmlText = iStream?.AsString();
    }
  }
}
