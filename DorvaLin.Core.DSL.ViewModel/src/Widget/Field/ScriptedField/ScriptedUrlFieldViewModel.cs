/*
 * Backs a hyperlink field whose script produces either a URL string or a
 * ScriptedUrlFieldConfiguration. The field text and the tapped URL come from the same script value
 * through two parallel type checks: a string serves as both text and link, while a configuration
 * shows its DisplayValue but opens its Url. Tapping passes the URL to the system services.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Scripting.Interop;
using DorvaLin.Core.Framework.Scripting.ScriptedField;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IFieldWithHyperlinkValueViewModel))]
    public class ScriptedUrlFieldViewModel :
        ScriptedFieldViewModelBase<object>,
        IFieldWithHyperlinkValueViewModel
    {
        private readonly ISystemServices _systemServices;

        public bool Tappable
        {
            get { return true; }
        }

        public IAsyncCommand TapCommand
        {
            get
            {
                // Each read builds a new command; its action runs OnOpenUrl synchronously and
                // returns an already completed task.
                return new AsyncCommand(() =>
                {
                    OnOpenUrl();
                    return Task.CompletedTask;
                });
            }
        }

        public ScriptedUrlFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IImageProviders imageProviders, ISystemServices systemServices)
            : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
        {
            _systemServices = systemServices;
        }

        protected override string GetDisplayValue(object value)
        {
            var urlString = value as string;
            if (urlString != null)
            {
                return ScriptValueConverter.ConvertValue(urlString, typeof(string)) as string;
            }

            var urlFieldConfiguration = value as ScriptedUrlFieldConfiguration;
            if (urlFieldConfiguration != null)
            {
                // An empty or null DisplayValue falls back to the Url, so a configuration that
                // sets only a Url shows the link itself.
                return string.IsNullOrEmpty(urlFieldConfiguration.DisplayValue) ? urlFieldConfiguration.Url : urlFieldConfiguration.DisplayValue;
            }

            // Any other script value, including null, shows no text.
            return null;
        }

        private void OnOpenUrl()
        {
            string url = GetUrl(ScriptValue);
            // A null or empty URL, from an unrecognised script value or a configuration without a
            // Url, is ignored rather than passed to OpenUrl.
            if (!string.IsNullOrEmpty(url))
            {
                _systemServices.OpenUrl(url);
            }
        }

        private string GetUrl(object scriptValue)
        {
            var urlString = scriptValue as string;
            if (urlString != null)
            {
                return ScriptValueConverter.ConvertValue(urlString, typeof(string)) as string;
            }

            var urlFieldConfiguration = scriptValue as ScriptedUrlFieldConfiguration;
            if (urlFieldConfiguration != null)
            {
                // Unlike GetDisplayValue, DisplayValue is ignored here: the link opened is the
                // configuration's Url.
                return urlFieldConfiguration.Url;
            }

            return null;
        }
    }
}
