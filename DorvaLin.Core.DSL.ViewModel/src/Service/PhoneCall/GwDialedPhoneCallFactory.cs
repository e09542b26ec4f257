namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Initializer;
    using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
    using DorvaLin.Core.DSL.Model;

    /// <summary>
    /// Represents a factory used to create instances of a GW RadDialPhoneCall based object.
    /// </summary>
    public class GwDialedPhoneCallFactory : DialedPhoneCallFactoryBase
    {
        /// <summary>
        /// Gets the serial integer of the possible value in the list of dialed state possible values corresponding to 'Dialed Number'.
        /// </summary>
        protected sealed override int DialedNumberStatusIndex
        {
            // Sealed, so factories derived from this one keep these entries and cannot choose
            // others.
            get
            {
                // Refers to the list of dialed state possible values, not the call state list. If
                // that list's entries are renumbered, this number must change with them.
                return 1;
            }
        }
        
        /// <summary>
        /// Gets the serial integer of the possible value in the list of call state possible values used to indicate that the calls been completed.
        /// </summary>
        protected sealed override int CompletedCallStatusIndex
        {
            get
            {
                // Must stay different from the pending index, or a completed call could not be
                // told apart from a pending one.
                return 3;
            }
        }

        /// <summary>
        /// Gets the serial integer of the possible value in the list of call state possible values used to indicate that the call is still pending.
        /// </summary>
        protected sealed override int PendingCallStatusIndex
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GwDialedPhoneCallFactory"/> class using the specified data object factory, data object repository, initializer factory and object type definition repository.
        /// </summary>
        /// <param name="dataObjectFactory">The factory used to create a new data object instance.</param>
        /// <param name="dataObjectRepository">The repository that contains data objects and can be used to get data objects by their identifier.</param>
        /// <param name="initializerFactory">The factory used to create an instance of an initializer used to initialize data object's properties.</param>
        /// <param name="definitionRepository">The repository that contains data entities and object type definitions and can be used to get entities and object definitions by aliases.</param>
        public GwDialedPhoneCallFactory(ICoreDataObjectFactory dataObjectFactory, IDataObjectRepository dataObjectRepository, IDataObjectInitializerFactory initializerFactory, IObjectTypeDefinitionRepository definitionRepository)
            : base(dataObjectFactory, dataObjectRepository, initializerFactory, definitionRepository)
        {

        }

        /// <summary>
        /// Gets the value of the dialed phone call's state field as the specified possible value's display value.
        /// </summary>
        /// <param name="statePossibleValue">The possible value of the dialed phone call's state field from which to return the corresponding field value.</param>
        /// <returns>The value of the dialed phone call's state field.</returns>
        protected override string GetStateFieldValue(IPossibleValue statePossibleValue)
        {
            // The state field gets the entry's display text, not its serial integer, so changing
            // that text changes the value stored on new dialed calls.
            return statePossibleValue.GetDisplayValue<string>();
        }
    }
}
