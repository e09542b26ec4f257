/*
 * Lists the database fields of an object type as a dictionary from field key to each field's
 * metadata object, created through the data factory with the object type's name. The dictionary is
 * built on the first read of InteropObject and then cached.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.WebApp.Interop;

namespace DorvaLin.Core.Framework.WebApp.Data
{
    internal class WebAppObjectTypeMetadata : IWebAppInteropObjectFromProperty
    {
        private readonly IWebAppDataFactory _webAppDataFactory;
        private readonly IObjectTypeDefinition _objectTypeDefinition;
        private object _metadata;

        public object InteropObject => _metadata ?? (_metadata = CreateMetadata());

        public WebAppObjectTypeMetadata(IWebAppDataFactory webAppDataFactory, IObjectTypeDefinition objectTypeDefinition)
        {
            _webAppDataFactory = webAppDataFactory;
            _objectTypeDefinition = objectTypeDefinition;
        }

        private object CreateMetadata()
        {
            var metadata = new Dictionary<string, object>();

            // Fields not flagged as database fields are omitted, so the client never receives
            // metadata for them.
            var fields = _objectTypeDefinition.Fields
                .Where(field => field.Value.IsDatabaseField);

            foreach (var field in fields)
            {
                metadata[field.Key] = _webAppDataFactory.CreateFieldMetadata(field.Value, _objectTypeDefinition.ObjectType.Name);
            }

            return metadata;
        }
    }
}
