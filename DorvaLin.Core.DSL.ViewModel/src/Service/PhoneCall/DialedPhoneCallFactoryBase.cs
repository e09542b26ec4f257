/*
 * Creates or refreshes a phone-call data object when a number is dialed, starting either from an
 * address or from an existing phone call. Create looks up the phone-call type definition and
 * branches on the source's object type. An address or a non-pending call yields a new object whose
 * fields are filled by a type-specific initializer, while a pending call is cloned and its Start
 * time is reset. Call-status strings come from the State field's possible values at indices that
 * subclasses supply, and are looked up again on every property read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Service.PhoneCall
{
    public abstract class DialedPhoneCallFactoryBase : IDialedPhoneCallFactory
    {

        private readonly ICoreDataObjectFactory _dataObjectFactory;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IDataObjectInitializerFactory _initializerFactory;
        private readonly IObjectTypeDefinitionRepository _definitionRepository;

        /// <summary>
        /// Subclasses give positions in the State field's possible-values list. GetCallStatus turns
        /// each position into the status text through GetStateFieldValue.
        /// </summary>
        protected abstract int DialedNumberStatusIndex { get; }
        protected abstract int CompletedCallStatusIndex { get; }
        protected abstract int PendingCallStatusIndex { get; }

        /// <summary>
        /// Converts one possible value of the State field into the text that is stored in State and
        /// compared against it.
        /// </summary>
        protected abstract string GetStateFieldValue(SelectionValueListFieldType.IPossibleValue statePossibleValue);
        public string DialedNumberCallStatus => GetCallStatus(DialedNumberStatusIndex);
        public string CompletedCallStatus => GetCallStatus(CompletedCallStatusIndex);
        public string PendingCallStatus => GetCallStatus(PendingCallStatusIndex);



        /// <summary>
        /// Every collaborator is stored as given, without a null check.
        /// </summary>
        protected DialedPhoneCallFactoryBase(ICoreDataObjectFactory dataObjectFactory, IDataObjectRepository dataObjectRepository, IDataObjectInitializerFactory initializerFactory, IObjectTypeDefinitionRepository definitionRepository)
        {
            _dataObjectFactory = dataObjectFactory;
            _dataObjectRepository = dataObjectRepository;
            _initializerFactory = initializerFactory;
            _definitionRepository = definitionRepository;
        }

        public async Task<ICoreDataObject> Create(ICoreDataObject sourceDataObject, string dialedPhoneNumber)
        {
            // If no phone-call definition is registered, nothing is created and null is returned.
            var phoneCallDefinition = ResolvePhoneCallDefinition();
            if (phoneCallDefinition == null)
            {
                return null;
            }

            ICoreDataObject justInserted = null;

            // Only Address and PhoneCall sources are handled. For any other object type
            // justInserted stays null, so Create returns null.
            if (sourceDataObject.ObjectTypeName == ObjectTypeNames.Address)
            {
                justInserted = await CreatePhoneCallFromAddress(sourceDataObject, dialedPhoneNumber, phoneCallDefinition.ObjectType);
            }
            else if (sourceDataObject.ObjectTypeName == ObjectTypeNames.PhoneCall)
            {
                justInserted = await CreatePhoneCallFromPhoneCall(sourceDataObject);
            }

            // The result of either branch is passed to UpdateAsync. If the update returns null,
            // the unsaved object is returned instead.
            var updated = justInserted == null
                ? null
                : await _dataObjectRepository.UpdateAsync(justInserted);

            return updated ?? justInserted;
        }

        private async Task<ICoreDataObject> CreatePhoneCallFromAddress(ICoreDataObject addressCoreDataObject,
                                                                       string dialedPhoneNumber,
                                                                       ObjectType phoneCallObjectType)
        {

            // The address caption is used for the subject when it is present, and the dialed
            // number is used otherwise. For example, an empty caption and the number 555 put 555
            // into the subject format. CustomerShortInfo still receives the raw caption, which may
            // be empty.
            var caption = addressCoreDataObject[FieldNames.DefaultCaption].DisplayValue;
            var customer = !string.IsNullOrEmpty(caption) ? caption : dialedPhoneNumber;
            var keyword = string.Format(Base.Resource.Strings.Strings.PhoneCallOutgoingSubject, customer);

            var phoneCallDataObject = CreatePhoneCallDataObject(phoneCallObjectType);

            await SetupFieldsForPhoneCall(dialedPhoneNumber, phoneCallDataObject, keyword, caption, addressCoreDataObject);

            return phoneCallDataObject;
        }

        private async Task<ICoreDataObject> CreatePhoneCallFromPhoneCall(ICoreDataObject sourceDataObject)
        {
            // A pending call is reused and only its Start time changes. Any other call state
            // produces a separate new call that copies the old call's number, subject and customer
            // link.
            return IsPendingCall(sourceDataObject) ? await ModifyPendingPhoneCall(sourceDataObject) : await CreateNewFromNonPendingCall(sourceDataObject);
        }

        private bool IsPendingCall(ICoreDataObject sourceDataObject)
        {
            // The comparison is on display text. If PendingCallStatus resolves to an empty string,
            // a call whose State displays as empty also counts as pending.
            return sourceDataObject[FieldNames.PhoneCall.State].DisplayValue == PendingCallStatus;
        }

        private async Task SetupFieldsForPhoneCall(string dialedPhoneNumber, ICoreDataObject resultPhoneCall, string keyword, string customer, ICoreDataObject sourceCoreDataObject)
        {
            // The new call always starts in the dialed-number state. Start and End each read
            // DateTime.Now separately, so they can differ by a few ticks.
            var plainPhoneCallFieldValues = new Dictionary<FieldName, object>()
            {
                { FieldNames.Keyword, keyword },
                { FieldNames.PhoneCall.DialledNumber, dialedPhoneNumber },
                { FieldNames.PhoneCall.CustomerShortInfo, customer },
                { FieldNames.PhoneCall.State, DialedNumberCallStatus },
                { FieldNames.PhoneCall.Start, DateTime.Now },
                { FieldNames.PhoneCall.End, DateTime.Now },   
            };

            // The initializer is chosen by the new object's type. It receives these field values
            // and the source object as the direct ancestor, which ties the call back to the
            // address or call it came from.
            var phonecallInitializer = _initializerFactory.CreateInitializers(resultPhoneCall.ObjectType);
            var cloneInitParameters = new DataObjectInitializationParametersBuilder()
                .SetFieldValues(plainPhoneCallFieldValues)
                .SetDirectAncestor(_dataObjectRepository, sourceCoreDataObject)
                .Build();

            await phonecallInitializer.InitializeDataObjectAsync(resultPhoneCall, cloneInitParameters);
        }
        private async Task<ICoreDataObject> ModifyPendingPhoneCall(ICoreDataObject sourceDataObject)
        {
            // The pending call is edited on a clone from the factory, not on the source instance.
            var cloned = _dataObjectFactory.CloneForEditing(sourceDataObject);

            cloned[FieldNames.PhoneCall.Start].SetValue(DateTime.Now);

            var updatedPending = await _dataObjectRepository.UpdateAsync(cloned);
            // The edited call is returned, so its Start value reflects the update just saved.
            return updatedPending ?? cloned;
        }

        private async Task<ICoreDataObject> CreateNewFromNonPendingCall(ICoreDataObject sourcePhoneCallCoreDataObject)
        {
            // These are display values, so the new call receives the text shown on the source
            // call, not typed values.
            var customerShortInfo = sourcePhoneCallCoreDataObject[FieldNames.PhoneCall.CustomerShortInfo].DisplayValue;
            var keyword = sourcePhoneCallCoreDataObject[FieldNames.Keyword].DisplayValue;
            var phonenumber = sourcePhoneCallCoreDataObject[FieldNames.PhoneCall.DialledNumber].DisplayValue;

            var newPhoneCallCoreDataObject = CreatePhoneCallDataObject(sourcePhoneCallCoreDataObject.ObjectType);

            await SetupFieldsForPhoneCall(phonenumber, newPhoneCallCoreDataObject, keyword, customerShortInfo, sourcePhoneCallCoreDataObject);
            // Links are added only after the fields are initialized, and only on the new object.
            // The source call is left unchanged.
            await CreateLinksForPhoneCallFromPhoneCall(sourcePhoneCallCoreDataObject, newPhoneCallCoreDataObject);

            return newPhoneCallCoreDataObject;
        }

        private async Task CreateLinksForPhoneCallFromPhoneCall(ICoreDataObject sourcePhoneCallCoreDataObject,
                                                                ICoreDataObject newPhoneCallCoreDataObject)
        {
            // The customer link is optional. The method returns without adding a link when the
            // field has no link value or when the value resolves to no link.
            var customerShortInfoLink = sourcePhoneCallCoreDataObject[FieldNames.PhoneCall.CustomerShortInfoLink].GetValue<ILinkValue>();
            if (customerShortInfoLink == null)
            {
                return;
            }

            var link = await customerShortInfoLink.GetLinkAsync();
            if (link == null)
            {
                return;
            }

            // The new link reuses the source link's target type, target id and definition, so both
            // calls point at the same customer.
            var newLink = await newPhoneCallCoreDataObject.Links.AddLinkAsync(link.TargetObjectType, link.TargetGuid, link.Definition);
        }

        private IObjectTypeDefinition ResolvePhoneCallDefinition()
        {
            // A missing definition becomes null here rather than an exception. Create and
            // GetCallStatus both handle that null.
            if (!_definitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.PhoneCall, out var definition))
            {
                return null;
            }

            return definition;
        }

        private ICoreDataObject CreatePhoneCallDataObject(ObjectType phoneCallObjectType)
        {
            var result = _dataObjectFactory.CreateNewForEditing(phoneCallObjectType);

            // Defaults are applied right after creation so that every phone-call field used later
            // holds a value before the initializer runs.
            InitializePhoneCallWithDefaultValues(result);
            return result;
        }

        private static void InitializePhoneCallWithDefaultValues(ICoreDataObject phoneCallDataObject)
        {
            phoneCallDataObject[FieldNames.Keyword].SetValue(string.Empty);
            phoneCallDataObject[FieldNames.PhoneCall.DialledNumber].SetValue(string.Empty);
            phoneCallDataObject[FieldNames.PhoneCall.CustomerShortInfo].SetValue(string.Empty);

            phoneCallDataObject[FieldNames.PhoneCall.Start].SetValue(DateTime.Now);
            phoneCallDataObject[FieldNames.PhoneCall.End].SetValue(DateTime.Now);
        }

        private string GetCallStatus(int statusIndex)
        {
            try
            {
                var phoneCallDefinition = ResolvePhoneCallDefinition();
                // Any missing step yields null: the definition, the State field, its possible
                // values, or the value at that index. In that case the status is an empty string.
                var stateEnumValue = phoneCallDefinition?.Fields[FieldNames.PhoneCall.State]?.PossibleValues?.GetByIndex(statusIndex);

                return stateEnumValue == null ? string.Empty : GetStateFieldValue(stateEnumValue);
            }
            catch (DefinitionNotFoundException)
            {
                return string.Empty;
            }
        }
    }
}
