/*
 * Row shape of a serialized data object keyed by its GGUID, with ETag, type, content, search term,
 * optional time range and flags. It lives with the old models used by migrations.
 */
using SQLite;
using DorvaLin.Core.Storage.Database.Interface;

namespace DorvaLin.Core.Storage.Database.Migration.ObsoleteModels
{
  public class SerializedDataObject : ISerializedDataObject
  {
    [PrimaryKey]
    public string GGUID { get; set; }
    public string ETag { get; set; }
    public string ObjectType { get; set; }
    public string Content { get; set; }
    public string SearchTerm { get; set; }
    public long? StartDate { get; set; }
    public long? EndDate { get; set; }
    /// <summary>
    /// A row built with the parameterless constructor starts as a favorite until Favorite is set.
    /// </summary>
    public bool Favorite { get; set; } = true;
    public bool StoredForTimeFrame { get; set; }
  }
}
