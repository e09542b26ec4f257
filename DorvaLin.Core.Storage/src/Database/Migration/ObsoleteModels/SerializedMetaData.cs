/*
 * Row of the old generic metadata table, keyed by a type name. The single-table migration maps
 * that name through its two lookups.
 */
using SQLite;
using DorvaLin.Core.Storage.Database.Interface;

namespace DorvaLin.Core.Storage.Database.Migration.ObsoleteModels
{
  public class SerializedMetaData : ISerializedMetaData
  {
    [PrimaryKey]
    public string MetaDataType { get; set; }
    public string Content { get; set; }
  }
}
