/*
 * Describes one field of an object type for the web app as a dictionary of label, names, flags and
 * rights, plus a converter that formats values of that field. The dictionary is built on the first
 * read of InteropObject and reused afterwards.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.WebApp.Interop;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal class WebAppFieldMetadata : IWebAppInteropObjectFromProperty
    {
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
        private readonly IFieldDefinition _fieldDefinition;
        private readonly ObjectTypeName _objectTypeName;
        /// <summary>
        /// Null until first read; after that, changes to the field definition are not reflected.
        /// </summary>
        private object _metadata;

        public object InteropObject => _metadata ?? (_metadata = CreateFieldMetadata());

        public WebAppFieldMetadata(IWebAppFieldValueFormatter webAppFieldValueFormatter, IFieldDefinition fieldDefinition, ObjectTypeName objectTypeName)
        {
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _fieldDefinition = fieldDefinition;
            _objectTypeName = objectTypeName;
        }

        private object CreateFieldMetadata()
        {
            // The label falls back to the field name when DisplayName is null or empty. Readable
            // and updateable compare Right against Read and Full, so they rely on the enum's
            // ordering. The converter is built without a data object.
            var metadata = new Dictionary<string, object>()
            {
                { "label", string.IsNullOrEmpty(_fieldDefinition.DisplayName) ? (string)_fieldDefinition.FieldName : _fieldDefinition.DisplayName },
                { "objectTypeName", (string)_objectTypeName },
                { "fieldName", (string)_fieldDefinition.FieldName },
                { "custom", _fieldDefinition.Custom },
                { "hidden", _fieldDefinition.Hidden },
                { "mandatory", _fieldDefinition.Mandatory },
                { "readable", _fieldDefinition.Right >= FieldRight.Read },
                { "recommended", _fieldDefinition.Recommended },
                { "updateable", _fieldDefinition.Right >= FieldRight.Full },
                { "converter", new WebAppFieldValueConverter(_webAppFieldValueFormatter, _fieldDefinition) }
            };

            // The fieldType key is left out entirely when FieldTypeName is null or empty.
            if (!string.IsNullOrEmpty(_fieldDefinition.FieldTypeName))
            {
                metadata["fieldType"] = _fieldDefinition.FieldTypeName;
            }

            return metadata;
        }
    }
}
