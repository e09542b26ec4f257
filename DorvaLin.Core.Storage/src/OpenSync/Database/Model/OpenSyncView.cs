/*
 * Maps a view object to a row of the SQLite "view" table. The converting constructor copies the
 * type name and GGUID, turns the favorite flag into a FavorizationState, and stores the whole
 * object and its record guids as JSON. ObjectTypeName and Guid together form the unique index
 * "viewPrimaryKey".
 */
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
	[SQLite.Table("view")]
    public class OpenSyncView
	{
		public const string TableName = "view";

		/// <summary>
		/// The SQLite library uses this parameterless constructor when it reads rows back into
		/// objects.
		/// </summary>
		public OpenSyncView()
		{

		}

		public OpenSyncView(IViewObject viewObject)
		{
			this.ObjectTypeName = viewObject.ObjectTypeName;
			this.Guid = viewObject.GGUID;
			this.FavorizationState = FavorizationStateUtils.ToFavorizationState(viewObject.IsFavorite);
			this.Content = EntityJsonConverter.Serialize(viewObject);
			this.RecordGuids = EntityJsonConverter.Serialize(viewObject.RecordGuids);
		}

		/// <summary>
		/// Uniqueness covers the pair, so the same gguid can appear under different type names.
		/// </summary>
		[SQLite.Column("objectTypeName")]
		[SQLite.NotNull]
		[SQLite.Indexed(Name = "viewPrimaryKey", Order = 1, Unique = true)]
		public string ObjectTypeName { get; set; }

		[SQLite.Column("gguid")]
		[SQLite.NotNull]
		[SQLite.Indexed(Name = "viewPrimaryKey", Order = 2, Unique = true)]
		public string Guid { get; set; }

		[SQLite.Column("favorite")]
		public FavorizationState FavorizationState { get; set; }

		[SQLite.Column("recordGuids")]
		public string RecordGuids { get; set; }

		[SQLite.Column("content")]
		public string Content { get; set; }

        /// <summary>
        /// The converting constructor sets neither this nor ChangeDelta, so both keep their default
        /// values (the enum default and null).
        /// </summary>
        [SQLite.Column("changeType")]
        public SyncOperationType ChangeType { get; set; }

		[SQLite.Column("changeDelta")]
		public string ChangeDelta { get; set; }

	}

}
