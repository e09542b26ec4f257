/*
 * Immutable caption, description, icon URL and deactivated flag for a data object or an object
 * type, with Empty as a shared blank instance. Null strings are stored as empty. Icon is built on
 * each read: a parsable IconUrl comes first, otherwise the icon is made from the object type name
 * and GUID.
 */
namespace DorvaLin.Core.Framework.Data {
    public class SummaryValues {
        public static SummaryValues Empty { get; } = new SummaryValues();

        private readonly LorleRix.DomainEntity.GUID _gguid;
        private readonly LorleRix.DomainEntity.ObjectTypeName _objectTypeName;

        internal SummaryValues() : this(null, null, string.Empty, string.Empty, string.Empty) {
        }

        public SummaryValues(LorleRix.DomainEntity.ObjectTypeName objectTypeName,
            LorleRix.DomainEntity.GUID gguid, string caption, string description = "",
            string iconUrl = "", bool deactivated = false) {
            _objectTypeName = objectTypeName;
            _gguid = gguid;
            Caption = caption ?? string.Empty;
            Description = description ?? string.Empty;
            IconUrl = iconUrl ?? string.Empty;
            Deactivated = deactivated;
        }

        public string Caption { get; }
        public string Description { get; }
        internal string IconUrl { get; }

        /// <summary>
        /// Returns a new CrossIcon on every read, so compare icons with Equals rather than by
        /// reference.
        /// </summary>
        public Common.Resources.Icons.CrossIcon Icon => CreateIcon();

        public bool Deactivated { get; }

        /// <summary>
        /// Checks only the three strings; Deactivated, the object type and the GUID are ignored.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Caption) && string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(IconUrl);

        private Common.Resources.Icons.CrossIcon CreateIcon() {
            if (!string.IsNullOrEmpty(IconUrl) &&
                Common.Resources.Icons.CrossIcon.TryCreateFromUrl(IconUrl, out var icon)) {
                return icon;
            }

            if (string.IsNullOrEmpty(_objectTypeName)) {
                return null;
            }

            // With a GUID this is a data object icon, without one an object type icon; no subtype
            // is passed in either case.
            return _gguid != null
                ? Common.Resources.Icons.CrossIcon.CreateDataObjectIcon(_objectTypeName, _gguid)
                : Common.Resources.Icons.CrossIcon.CreateObjectTypeIcon(_objectTypeName);
        }
    }
}
