/*
 * Sets defaults for a new distribution record after the base initializer's own defaults have been
 * awaited. DISTRIBUTIONTYPE gets the database value of the selection entry whose display id equals
 * the app's product name. DISTRIBUTIONSTATUS gets the database value of the entry whose display id
 * is "Preparing". Display ids are mapped to stored values through the possible values in the
 * record's object type definition. Both writes go through the base class's CheckRightAndSetValue.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
    public class TortaVelDistributionObjectInitializer : ObjectTypeInitializerBase
    {
        private readonly IAppSpecificStrings _appSpecificStrings;

        public TortaVelDistributionObjectInitializer(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IAppSpecificStrings appSpecificStrings)
            : base(objectTypeDefinitionRepository)
        {
            _appSpecificStrings = appSpecificStrings;
        }

        protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            // Awaited first, so the two values set below are applied after whatever the base sets.
            await base.SetDefaultValuesAsync(coreDataObject, ancestorCoreDataObjectCollection);

            CheckRightAndSetValue(coreDataObject, "DISTRIBUTIONTYPE", GetValueByDisplayID(coreDataObject, "DISTRIBUTIONTYPE", _appSpecificStrings.ProductName));
            CheckRightAndSetValue(coreDataObject, "DISTRIBUTIONSTATUS", GetValueByDisplayID(coreDataObject, "DISTRIBUTIONSTATUS", "Preparing"));
        }

        /// <summary>
        /// Returns null when the type definition is null, the field entry or its possible values
        /// are null, or no entry matches. Matching uses string.Equals, so it is ordinal and
        /// case-sensitive, and the first match wins.
        /// </summary>
        private string GetValueByDisplayID(ICoreDataObject coreDataObject, string fieldName, string displayID)
        {
            ObjectTypeDefinition objectTypeDefinition = coreDataObject.ObjectTypeDefinition;
            if (objectTypeDefinition == null)
            {
                return null;
            }
            return objectTypeDefinition.Fields[fieldName]?.PossibleValues?.FirstOrDefault(possibleValue => string.Equals(possibleValue.DisplayId, displayID))?.GetDatabaseValue<string>();
        }
    }
}
