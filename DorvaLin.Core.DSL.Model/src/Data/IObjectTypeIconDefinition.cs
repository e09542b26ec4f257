/*
 * Icons for an object type: fixed record, view and link-with icons, plus lookups that choose an
 * icon by record subtype or view kind.
 */
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.Model.Data
{
    public interface IObjectTypeIconDefinition
    {
        CrossCraftyIcon RecordIcon { get; }

        CrossCraftyIcon RecordSubTypeIcon(string subType);

        CrossCraftyIcon ViewIcon { get; }

        CrossCraftyIcon ViewKindIcon(string viewKind);

        CrossCraftyIcon LinkWithIcon { get; }
    }
}
