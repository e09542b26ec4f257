/*
 * Holds a session owner's identity and converts it to and from string parameters under four keys.
 * On load, the guid stays null and the oid stays zero when their entries are missing or empty, and
 * the display and database names are taken as stored. Serialize writes all four back, with the oid
 * as an invariant string.
 */
using System;
using System.Globalization;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.Core.Session.Owner
{
    /// <summary>
    /// The stored identity of a session's owner (guid, oid, display and database name), so a loaded
    /// session names its user before the current user is fetched from the server.
    /// </summary>
    public class SessionOwnerParameters
    {
        private const string PARAMETER_GUID = "guid";
        private const string PARAMETER_OID = "oid";
        private const string PARAMETER_DISPLAYNAME = "displayName";
        private const string PARAMETER_DATABASENAME = "databaseName";

        /// <summary>
        /// Empty has a null guid, null names and oid 0, which are the same values the loading
        /// constructor yields when no entries are stored.
        /// </summary>
        public static readonly SessionOwnerParameters Empty = new SessionOwnerParameters(null, 0, null, null);

        public GUID Guid { get; }
        public int Oid { get; }
        public string DisplayName { get; }
        public string DatabaseName { get; }

        public SessionOwnerParameters(GUID guid, int oid, string displayName, string databaseName)
        {
            Guid = guid;
            Oid = oid;
            DisplayName = displayName;
            DatabaseName = databaseName;
        }

        public SessionOwnerParameters(SerializedSessionParameters serializedParameters)
        {
            if (serializedParameters.TryGetValue(PARAMETER_GUID, out var guid) && !string.IsNullOrEmpty(guid))
                Guid = new GUID(guid);
            if (serializedParameters.TryGetValue(PARAMETER_OID, out var oid) && !string.IsNullOrEmpty(oid))
                Oid = int.Parse(oid, CultureInfo.InvariantCulture);
            serializedParameters.TryGetValue(PARAMETER_DISPLAYNAME, out var displayName);
            DisplayName = displayName;
            serializedParameters.TryGetValue(PARAMETER_DATABASENAME, out var databaseName);
            DatabaseName = databaseName;
        }

        public SerializedSessionParameters Serialize()
        {
            return new SerializedSessionParameters.Builder()
                .Set(PARAMETER_GUID, Guid?.ToString())
                .Set(PARAMETER_OID, Oid.ToString(CultureInfo.InvariantCulture))
                .Set(PARAMETER_DISPLAYNAME, DisplayName)
                .Set(PARAMETER_DATABASENAME, DatabaseName)
                .Build();
        }
    }
}
