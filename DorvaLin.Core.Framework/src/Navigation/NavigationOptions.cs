using System;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.Framework.Navigation
{
    /// <summary>
    /// Options of a navigation, built fluently: flags, parameters for the target form and the
    /// context exported to it. Form parameters and exported context are created on first use.
    /// </summary>
    public class NavigationOptions : INavigationOptions
    {
        private FormParameters _formParameters;
        private ExportedContext _exportedContext;

        public NavigationOptions(NavigationFlags flags = NavigationFlags.None)
        {
            Flags = flags;
        }

        public NavigationFlags Flags { get; private set; }

        public IFormParameters FormParameters => _formParameters;

        public IExportedContext ExportedContext => _exportedContext;

        public NavigationOptions WithFlag(NavigationFlags flag)
        {
            Flags |= flag;
            return this;
        }

        public NavigationOptions WithFormParameters(Action<FormParameters> formParametersBuilder)
        {
            _formParameters = _formParameters ?? new FormParameters();
            formParametersBuilder?.Invoke(_formParameters);
            return this;
        }

        public NavigationOptions WithExportedContext(Action<ExportedContext> exportedContextBuilder)
        {
            _exportedContext = _exportedContext ?? new ExportedContext();
            exportedContextBuilder?.Invoke(_exportedContext);
            return this;
        }
    }
}
