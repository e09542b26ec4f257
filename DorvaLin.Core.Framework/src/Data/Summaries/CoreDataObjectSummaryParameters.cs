using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Summaries
{
    /// <summary>
    /// An internal data structure to describe a data object which has not been fully loaded.
    /// We have these in a dedicated struct to increase readability.
    /// </summary>
    internal readonly struct CoreDataObjectSummaryParameters
    {
        /// <summary>
        /// See <see cref="InfoItemFieldConstants.CAPTION"/>.
        /// </summary>
        public string Caption { get; }
        /// <summary>
        /// See <see cref="InfoItemFieldConstants.DESCRIPTION"/>.
        /// </summary>
        public string Description { get; }
        /// <summary>
        /// See <see cref="InfoItemFieldConstants.IMAGE_URL"/>.
        /// </summary>
        public string IconUrl { get; }
        /// <summary>
        /// See <see cref="FieldNames.Address.Deactivated"/>.
        /// </summary>
        public bool Deactivated { get; }


        /// <param name="caption">See <see cref="Caption"/>.</param>
        /// <param name="description">See <see cref="Description"/>.</param>
        /// <param name="iconUrl">See <see cref="IconUrl"/>.</param>
        /// <param name="deactivated">See <see cref="Deactivated"/>.</param>
        public CoreDataObjectSummaryParameters(string caption, string description, string iconUrl, bool deactivated)
        {
            // Values are stored as given; null is not replaced with empty text here.
            Caption = caption;
            Description = description;
            IconUrl = iconUrl;
            // Holds the resolved state, not a field name as SummaryConfiguration.Deactivated does.
            Deactivated = deactivated;
        }
    }
}
