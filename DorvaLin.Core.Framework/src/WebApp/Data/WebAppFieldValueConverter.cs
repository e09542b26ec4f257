/*
 * Exposes one interop method, format, which formats a value for a fixed field definition and
 * optional data object through the field value formatter. The work is synchronous and returned as
 * an already completed task.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal class WebAppFieldValueConverter : IWebAppAutoInteropObject
    {
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
        private readonly IFieldDefinition _fieldDefinition;
        /// <summary>
        /// Null when created by WebAppFieldMetadata, which passes only the formatter and field
        /// definition.
        /// </summary>
        private readonly ICoreDataObject _coreDataObject;

        public WebAppFieldValueConverter(
            IWebAppFieldValueFormatter webAppFieldValueFormatter,
            IFieldDefinition fieldDefinition,
            ICoreDataObject coreDataObject = null)
        {
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _fieldDefinition = fieldDefinition;
            _coreDataObject = coreDataObject;
        }

        [WebAppInteropObjectMethod("format")]
        public Task<string> FormatAsync(object value)
        {
            return Task.FromResult(_webAppFieldValueFormatter.Format(
                value: value,
                fieldDefinition: _fieldDefinition,
                coreDataObject: _coreDataObject));
        }
    }
}
