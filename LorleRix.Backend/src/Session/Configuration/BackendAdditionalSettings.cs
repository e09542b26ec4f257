/*
 * Holds the list of qualified fields used for customizing further notes.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Session.Configuration
{
    public class BackendAdditionalSettings
    {
        public QualifiedFieldName[] CustomizingFurtherNotesFields { get; set; }
    }
}
