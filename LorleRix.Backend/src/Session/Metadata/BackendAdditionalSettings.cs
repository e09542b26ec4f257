/*
 * Extra backend settings naming the qualified fields the text handler treats as customizing
 * further-notes fields.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Session.Metadata
{
    public class BackendAdditionalSettings
    {
        public QualifiedFieldName[] CustomizingFurtherNotesFields { get; set; }
    }
}
