/*
 * Declares three entry points that each start an ILinkSearchNavigationBuilder from a source form,
 * a source data object and a target object type.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Form;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public interface ILinkSearchNavigationFactory
    {
        ILinkSearchNavigationBuilder CreateForGeneralLink(
            IFormViewModel sourceForm,
            ICoreDataObject sourceCoreDataObject,
            ObjectType targetObjectType);

        /// <summary>
        /// Also takes the source link field name and a link definition.
        /// </summary>
        ILinkSearchNavigationBuilder CreateForLinkField(
            IFormViewModel sourceForm,
            ICoreDataObject sourceCoreDataObject,
            FieldName sourceLinkFieldName,
            ObjectType targetObjectType,
            ICoreLinkDefinition linkDefinition);

        /// <summary>
        /// Takes a link definition but, unlike CreateForLinkField, no source field name.
        /// </summary>
        ILinkSearchNavigationBuilder CreateForLinkDefinition(
            IFormViewModel sourceForm,
            ICoreDataObject sourceCoreDataObject,
            ObjectType targetObjectType,
            ICoreLinkDefinition linkDefinition);
    }
}
