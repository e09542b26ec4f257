/*
 * Builds web app field and metadata objects from core data, handing each one the formatter and
 * unit resolver injected here. Core and backend fields come from two different WebAppField factory
 * methods that take the same arguments. Object type metadata receives this factory itself rather
 * than its services, while field metadata gets only the formatter.
 */
using DorvaLin.Core.Framework;
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Formatting;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal sealed class WebAppDataFactory : IWebAppDataFactory
    {
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
        private readonly IFieldUnitResolver _fieldUnitResolver;

        public WebAppDataFactory(IWebAppFieldValueFormatter webAppFieldValueFormatter, IFieldUnitResolver fieldUnitResolver)
        {
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _fieldUnitResolver = fieldUnitResolver;
        }

        /// <summary>
        /// Same arguments as CreateBackendField; only the WebAppField method that builds the field
        /// differs.
        /// </summary>
        public IWebAppField CreateCoreField(ICoreDataObject coreDataObject, FieldName fieldName)
            => WebAppField.CreateCoreField(
                _webAppFieldValueFormatter, 
                _fieldUnitResolver, 
                coreDataObject, 
                fieldName);

        public IWebAppField CreateBackendField(ICoreDataObject coreDataObject, FieldName fieldName)
            => WebAppField.CreateBackendField(
                _webAppFieldValueFormatter,
                _fieldUnitResolver,
                coreDataObject,
                fieldName);

        /// <summary>
        /// Passes the factory itself, not the formatter or resolver, to the object type metadata.
        /// </summary>
        public WebAppObjectTypeMetadata CreateObjectTypeMetaData(IObjectTypeDefinition objectTypeDefinition)
            => new WebAppObjectTypeMetadata(this, objectTypeDefinition);

        /// <summary>
        /// Field metadata needs only the formatter and the owning type's name; the unit resolver is
        /// not passed here.
        /// </summary>
        public WebAppFieldMetadata CreateFieldMetadata(IFieldDefinition fieldDefinition, ObjectTypeName objectTypeName)
            => new WebAppFieldMetadata(_webAppFieldValueFormatter, fieldDefinition, objectTypeName);
    }
}
