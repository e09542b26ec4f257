/*
 * Builds SummaryValues for data objects. Create takes the caption, description and deactivated
 * flag from the caller's parameters and adds a resolved icon. CreateNoAccess builds a fixed
 * no-access caption and looks up the object type's definition in the repository to find an icon.
 * Both share CreateIcon, which chooses the icon by priority.
 */
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Resources;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Summaries
{
    internal class SummaryValuesFactory : ISummaryValuesFactory
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public SummaryValuesFactory(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public SummaryValues Create(ICoreDataObject coreDataObject, CoreDataObjectSummaryParameters summaryParameters)
        {
            CrossIcon icon = CreateIcon(coreDataObject.ObjectTypeDefinition, coreDataObject.GGUID, summaryParameters.IconUrl);
            return new SummaryValues(summaryParameters.Caption, summaryParameters.Description, icon, summaryParameters.Deactivated);
        }

        public SummaryValues CreateNoAccess(ObjectType objectType)
        {
            CrossIcon icon;
            IObjectTypeDefinition objectTypeDefinition;

            // If the repository has no definition for this type, the no-access summary carries no
            // icon.
            icon = _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out objectTypeDefinition) ?
                CreateIcon(objectTypeDefinition, null, null) :
                null;

            return new SummaryValues("* " + Strings.NoAccess + " *", null, icon, false);
        }

        /// <summary>
        /// Checks in priority order: an icon URL that converts, then a per-object icon when a GGUID
        /// is given, then the type's record icon. Returns null when there is no definition.
        /// </summary>
        private CrossIcon CreateIcon(IObjectTypeDefinition objectTypeDefinition, GUID gguid, 
            string iconUrl)
        {
            if (objectTypeDefinition == null)
                return null;

            if (!string.IsNullOrEmpty(iconUrl))
            {
                CrossIcon icon;

                if (CrossIconUrls.TryConvertUrlToIcon(objectTypeDefinition, iconUrl, out icon))
                    return icon;
            }

            // CreateNoAccess passes a null GGUID, so no-access summaries fall back to the record
            // icon.
            if (gguid != null)
                return CrossDataObjectIcon.Create(objectTypeDefinition, gguid);

            return objectTypeDefinition.Icons.RecordIcon;
        }
    }
}
