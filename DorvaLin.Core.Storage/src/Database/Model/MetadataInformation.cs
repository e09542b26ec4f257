/*
 * One row of the "metadata" table. Type and subtype identify the row, content holds JSON text, and
 * the ETag is optional. The content constructor serializes any object with Json.NET and takes its
 * ETag when the object implements IETagObject. Equality and the hash use only type and subtype,
 * which matches the unique index, so rows with different content compare equal.
 */
using System;
using VelreRa.Http;
using VelreRa.Rest;
using VelreRa.Util;
using Newtonsoft.Json;
using SQLite;
using DorvaLin.Core.Storage.Common.SQLite;

namespace DorvaLin.Core.Storage.Database.Model
{
  [Table(TableName)]
  public class MetadataInformation : IDeletable
  {
    public const string TableName = "metadata";

    /// <summary>
    /// Together with SubType this forms the unique index named primaryKey. With no declared primary
    /// key, InsertOrReplace resolves conflicts on this index.
    /// </summary>
    [Column("type")]
    [NotNull]
    [Indexed(Name = "primaryKey", Order = 1, Unique = true)]
    public MetadataType Type { get; set; }

    [Column("subtype")]
    [Indexed(Name = "primaryKey", Order = 2, Unique = true)]
    [NotNull]
    public string SubType { get; set; } = "";

    [Column("content")]
    [NotNull]
    public string Content { get; set; }

    [Column("etag")]
    public string ETag { get; set; }

    public MetadataInformation()
    {
    }

    public MetadataInformation( MetadataType type, object content, string subType = null )
    {
      Type = type;
      // A null subtype becomes "", which satisfies NotNull and matches the empty-subtype rows used
      // for single-row types.
      SubType = subType ?? "";
      Content = JsonConvert.SerializeObject( content );
      ETag = (content as IETagObject)?.ETag;
    }

    protected bool Equals(MetadataInformation other)
    {
      return Type == other.Type && string.Equals(SubType, other.SubType);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != this.GetType()) return false;
      return Equals((MetadataInformation) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        return ((int) Type * 397) ^ (SubType != null ? SubType.GetHashCode() : 0);
      }
    }
  }
}
