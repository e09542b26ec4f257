/*
 * Converts SyncOperationBase and all its subclasses to and from JSON. Reading loads the whole
 * object, picks the concrete subclass from its "operationType" value and then lets the serializer
 * populate the new instance. Writing serializes the instance through a contract resolver that
 * hides this converter for operation types, then writes the result as raw JSON. The JSON key names
 * of the properties are those declared on the operation classes.
 */
using System;
using System.Reflection;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using LorleRix.DomainEntity.Converters;
using LorleRix.DomainEntity.Synchronization.Operation;

namespace LorleRix.DomainEntity.Synchronization
{
    public class SyncOperationConverter : EntityConverter<SyncOperationBase>
    {
        /// <summary>
        /// A separate JsonConvert call serializes the object; without the custom resolver, the
        /// converter declared on SyncOperationBase would be chosen again and WriteJson would
        /// recurse.
        /// </summary>
        protected override void WriteJson(JsonWriter writer, SyncOperationBase entity, JsonSerializer serializer) =>
            writer.WriteRawValue(JsonConvert.SerializeObject(entity,
                new JsonSerializerSettings { ContractResolver = NoOperationConverterResolver.Instance }));

        /// <summary>
        /// Resolves contracts as usual, but without the converter attribute on sync operation types.
        /// </summary>
        private sealed class NoOperationConverterResolver : DefaultContractResolver
        {
            public static readonly NoOperationConverterResolver Instance = new NoOperationConverterResolver();

            /// <summary>
            /// Returning null for any operation type makes Newtonsoft use its default object
            /// contract, so properties are written by their JsonProperty names.
            /// </summary>
            protected override JsonConverter ResolveContractConverter(Type objectType) =>
                typeof(SyncOperationBase).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo())
                    ? null
                    : base.ResolveContractConverter(objectType);
        }

        protected override SyncOperationBase ReadJson(JsonReader reader, JsonSerializer serializer) 
	    {
            // A JSON null gives a null operation and no exception.
            if (reader.TokenType == JsonToken.Null) 
            {
                return null;
            }

            var jObject = JObject.Load(reader, LoadSettings);
            // The subclass is chosen first because Populate needs an existing instance of the
            // right concrete type.
            var target = this.Create(jObject);
            if (target == null) 
            {
                // This is reached when the content type has no case below, so unknown types fail
                // loudly rather than being skipped.
                throw new JsonSerializationException("No object created.");
            }
            // A fresh reader over the buffered JObject is needed because the original reader has
            // already moved past the object.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }

        private SyncOperationBase Create([NotNull] JObject jObject)
        {
            // A missing "operationType" key defaults to DataObject, so older payloads without it
            // become DataObjectSyncOperation.
            var opType = jObject["operationType"]?.ToObject<SyncOperationContentType>() ??
                         SyncOperationContentType.DataObject;
            switch (opType)
            {
                case SyncOperationContentType.DataObject:
                    return new DataObjectSyncOperation();
                case SyncOperationContentType.Link:
                    return new LinkSyncOperation();
                case SyncOperationContentType.View:
                    return new ViewSyncOperation();
                case SyncOperationContentType.RebateList:
                    return new RebateListOperation();
                case SyncOperationContentType.AddressRebateList:
                    return new AddressRebateListOperation();
                case SyncOperationContentType.PriceList:
                    return new PriceListOperation();
                case SyncOperationContentType.AddressPriceList:
                    return new AddressPriceListOperation();
                // Unhandled enum values give null, which ReadJson turns into a
                // JsonSerializationException.
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// This extends the converter to every subclass, which is why WriteJson has to hide it
        /// again.
        /// </summary>
        protected override bool CanAlsoConvert(Type objectType)
            => typeof(SyncOperationBase).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
    }
}
