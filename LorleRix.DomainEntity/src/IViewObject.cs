/*
 * A view with a kind, a favourite flag and the GUIDs of its records. Newtonsoft serializes it
 * through ViewObjectConverter.
 */
namespace LorleRix.DomainEntity
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    using LorleRix.DomainEntity.Converters;

    [JsonConverter(typeof(ViewObjectConverter))]
    public interface IViewObject : IXrmObject, IReferableObject
    {
        string ViewKind { get; }

        bool IsFavorite { get; set; }

        IEnumerable<GUID> RecordGuids { get; set; }
    }
}
