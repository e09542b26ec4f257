/*
 * Supplies HTML read from an embedded assembly resource to a web view. On InitializeContentAsync
 * the definition chooses one of four assemblies from IAssemblyRepository. LoadLocalizableResource
 * then fills a {$LANG} placeholder in the resource name with the device language, and LoadResource
 * reads the stream as text. The result lands in ResourceHtmlText, which raises a change
 * notification; a load that throws sets it to an empty string.
 */
using System;
using System.Reflection;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.Web.Security;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Widget.Web;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Embedded
{
    public sealed class ResourceHtmlViewerViewModel : WebViewModelBase<IUrlTemplateComponentDefinition>, IHtmlFrameViewModel
    {
		private readonly IAssemblyRepository _assemblyRepository;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public bool JavaScriptEnabled
        {
            get
            {
                return true;
            }
        }

        public WebViewUrlInterceptor UrlInterceptor
        {
            get
            {
                return null;
            }
        }
        
        private string _resourceHtmlText;

        public string ResourceHtmlText
        {
            get
            {
                return _resourceHtmlText;
            }
            private set
            {
                _resourceHtmlText = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged.
                OnPropertyChanged(nameof(ResourceHtmlText));
            }
        }

		public ResourceHtmlViewerViewModel(IWebViewSecurityProvider webViewSecurityProvider, IMainThreadDispatcher mainThreadDispatcher, IAssemblyRepository assemblyRepository, IDeviceInfoProvider deviceInfoProvider)
			: base(webViewSecurityProvider, mainThreadDispatcher)
		{
			_assemblyRepository = assemblyRepository;
		    _deviceInfoProvider = deviceInfoProvider;
		}

        /// <summary>
        /// Loading runs synchronously, so the returned task is already complete.
        /// </summary>
        protected override Task InitializeContentAsync(IContext context)
        {
			SetHtmlTextFromResource();
            return Task.CompletedTask;
		}

        private void SetHtmlTextFromResource()
        {
            var definition = BaseDefinition as ResourceHtmlViewerDefinition;
            // Any other definition type leaves ResourceHtmlText as it was.
            if (definition == null)
            {
                return;
            }
            
            var resourcePath = definition.ResourcePath;
            var resourceName = definition.ResourceName;

            Assembly resourceAssembly = null;
            switch (definition.ResourceAssembly)
            {
                case AssemblyProperty.PlatformCore:
                    resourceAssembly = _assemblyRepository.PlatformCoreAssembly;
                    break;
                case AssemblyProperty.PlatformProduct:
                    resourceAssembly = _assemblyRepository.PlatformProductAssembly;
                    break;
                case AssemblyProperty.CrossCore:
                    resourceAssembly = _assemblyRepository.CrossCoreAssembly;
                    break;
                case AssemblyProperty.CrossProduct:
                    resourceAssembly = _assemblyRepository.CrossProductAssembly;
                    break;
                // An unrecognized assembly value also leaves the text untouched.
                default:
                    return;
            }
            
            try
            {
                ResourceHtmlText = LoadLocalizableResource(resourceAssembly, resourcePath, resourceName);
            }
            catch (Exception)
            {
                // Catching here also covers a failed English fallback, so initialization completes
                // with empty text rather than throwing.
                ResourceHtmlText = string.Empty;
            }
        }

        private string LoadLocalizableResource(Assembly assembly, string resourcePath, string resourceName)
        {
            // For example, "help_{$LANG}.html" with device language "de" becomes "help_DE.html";
            // if that load throws, "help_EN.html" is tried instead.
            if (resourceName.Contains("{$LANG}"))
            {
                string res;
                try
                {
                    // A null device language fails in ToUpperInvariant and takes the English path
                    // as well.
                    res = LoadResource(assembly, resourcePath, GetLocalizedResourceName(_deviceInfoProvider.DeviceLanguage));
                }
                catch (Exception)
                {
                    // An exception here is not caught in this method and reaches
                    // SetHtmlTextFromResource.
                    res = LoadResource(assembly, resourcePath, GetLocalizedResourceName("en"));
                }
                return res;
            }

            return LoadResource(assembly, resourcePath, resourceName);
            
            string GetLocalizedResourceName(string languageCode) => 
                resourceName.Replace("{$LANG}", languageCode.ToUpperInvariant());
        }
        
        private string LoadResource(Assembly assembly, string resourcePath, string resourceName)
        {
            // Without a path the resource is found by name alone; with one, path and name are both
            // passed.
            var content = string.IsNullOrEmpty(resourcePath) 
                ? assembly.FindAndReadResourceStream(resourceName)?.AsString() 
                : assembly.ReadResourceStream(resourcePath, resourceName)?.AsString();

            // A missing or empty resource becomes an exception, so the language fallback and the
            // empty-text handler both come into play.
            if (string.IsNullOrEmpty(content))
                throw new System.IO.FileNotFoundException();

            return content;
        }
    }
}
