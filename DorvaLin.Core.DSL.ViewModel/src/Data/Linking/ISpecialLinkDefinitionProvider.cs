/*
 * Declares lookups of link definitions for a source data object: one for a given target type, all
 * implicit ones, and the two directions between a company and a contact person object.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ISpecialLinkDefinitionProvider
    {
        ICoreLinkDefinition GetImplicitSpecialLinkDefinition(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType);

        IEnumerable<ICoreLinkDefinition> GetAllImplicitSpecialLinkDefinitions(ICoreDataObject sourceCoreDataObject);

        ICoreLinkDefinition GetCompanyToContactPersonLinkDefinition(ICoreDataObject companyCoreDataObject);

        ICoreLinkDefinition GetContactPersonToCompanyLinkDefinition(ICoreDataObject contactPersonCoreDataObject);
    }
}
