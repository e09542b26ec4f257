using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A saved view (list, map, history ...) of records of one object type.
    /// </summary>
    [JsonConverter(typeof(ViewObjectConverter))]
    public class ViewObject : XrmObject, IViewObject
    {
        public ViewObject(ObjectTypeName objectTypeName)
        {
            ObjectTypeName = objectTypeName;
        }

        public string ViewKind => GetField<string>(FieldNames.ViewObject.Viewkind);

        /// <summary>
        /// A view is identified by its VIEWID field.
        /// </summary>
        protected override string GetGguid()
        {
            return TryGetField(FieldNames.ViewObject.Viewid, out var viewId) ? viewId?.ToString() : base.GetGguid();
        }

        public bool IsFavorite { get; set; }

        public IEnumerable<GUID> RecordGuids { get; set; }
    }

    /// <summary>
    /// The kinds of views the server delivers in the VIEWKIND field.
    /// </summary>
    public static class ViewKinds
    {
        public const string List = "List";
        public const string Map = "MapView";
        public const string History = "History";
        public const string FavoriteList = "FavoriteList";
        public const string LinkJoin = "LinkJoin";
    }
}
