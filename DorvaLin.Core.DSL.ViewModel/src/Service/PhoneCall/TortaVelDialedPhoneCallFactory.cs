using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.DSL.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    //This factory class override to DialedPhoneCallFactoryBase for TortaVel
    public class TortaVelDialedPhoneCallFactory : DialedPhoneCallFactoryBase
    {
        //We override this property so we return the possible value index for the state field in TortaVel
        protected override sealed int DialedNumberStatusIndex
        {
            // Sealed, so a subclass of this factory cannot remap the dialed status to another
            // index.
            get { return 2; }
        }

        //We override this property so we return the possible value index for the state field in TortaVel
        protected override sealed int CompletedCallStatusIndex
        {
            get { return 4; }
        }

        /// <summary>
        /// Pending maps to index 0, and dialed and completed use 2 and 4, so the three statuses
        /// never share a possible value.
        /// </summary>
        protected override sealed int PendingCallStatusIndex
        {
            get { return 0; }
        }
        
        //This ctor only calls the base ctor
        public TortaVelDialedPhoneCallFactory(ICoreDataObjectFactory dataObjectFactory,
            IDataObjectRepository dataObjectRepository, IDataObjectInitializerFactory initializerFactory,
            IObjectTypeDefinitionRepository definitionRepository) : base(dataObjectFactory,
            dataObjectRepository, initializerFactory, definitionRepository)
        {
        }

        //In TortaVel database values are strings so we get the possible value as a string and return it
        protected override string GetStateFieldValue(IPossibleValue statePossibleValue)
        {
            // The type argument is string because TortaVel stores state values as text.
            return statePossibleValue.GetDatabaseValue<string>();
        }
    }
}
