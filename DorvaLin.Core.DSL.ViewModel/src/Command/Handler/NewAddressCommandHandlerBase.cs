/*
 * Base for commands that create a new address record on top of the general new-record handler. It
 * fixes the object type to Address. It adds a profile image from the command parameters to the
 * record being saved. After the create form closes with a positive result, it creates a business
 * card document linked to the new address. Parameters that do not implement
 * INewAddressCommandParameters get only the base behaviour.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
	public abstract class NewAddressCommandHandlerBase : NewCommandHandler
	{
		private readonly ICreateAddressFromVCardHelper _createAddressFromVCardHelper;

		protected NewAddressCommandHandlerBase(
			INavigationService navigationService,
			ICoreDataObjectFactory coreDataObjectFactory,
			IDataObjectRepository dataObjectRepository,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IMainThreadDispatcher mainThreadDispatcher,
			IWindowManager windowManager,
			IDataObjectInitializerFactory dataObjectInitializerFactory,
			IAvailabilitySet availabilitySet,
			ICreateAddressFromVCardHelper createAddressFromVCardHelper) 
			: base(
			navigationService,
			coreDataObjectFactory,
			dataObjectRepository,
			objectTypeDefinitionRepository,
			mainThreadDispatcher,
			windowManager,
			dataObjectInitializerFactory,
			availabilitySet)
		{
			_createAddressFromVCardHelper = createAddressFromVCardHelper;
		}

		internal override ObjectType GetObjectType(IFormViewModel sourceForm)
		{
			ObjectType objectType;

			// When no Address type is defined in the repository, null is returned to the caller.
			if(ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Address, out objectType))
			{
				return objectType;
			}

			return null;
		}

		protected override void HandleAdditionalParameters(SavingDataObject savingDataObject, NewCommandParameters parameters)
		{
			// The base handling runs first, so the profile image is added to a record the base
			// class has already prepared.
			base.HandleAdditionalParameters(savingDataObject, parameters);

			var addressCommandParameters = parameters as INewAddressCommandParameters;

			// Plain NewCommandParameters and other types without the address interface leave the
			// record unchanged.
			if(addressCommandParameters == null)
			{
				return;
			}

			var profileImage = addressCommandParameters.ProfileImage;

			if(profileImage == null)
			{
				return;
			}

			_createAddressFromVCardHelper.AddProfileImageToAddress(savingDataObject, profileImage);
		}

		protected override async Task OnBeforeCreateFormClosed(
			IFormViewModel sourceForm,
			ModalFormResult modalFormResult,
			NewCommandParameters commandParameters,
			bool openAfterSaving)
		{
			// The business card step runs only for a Positive result, and before the base close
			// handling, while the form still holds the saved record.
			if(modalFormResult.Type == ModalFormResultType.Positive)
			{
				var addressCommandParameters = commandParameters as INewAddressCommandParameters;

				if(addressCommandParameters != null)
				{
					await CreateLinkedBusinessCard(sourceForm, addressCommandParameters);
				}
			}

			await base.OnBeforeCreateFormClosed(sourceForm, modalFormResult, commandParameters, openAfterSaving);
		}

		private async Task CreateLinkedBusinessCard(
			IFormViewModel sourceForm,
			INewAddressCommandParameters newAddressCommandParameters)
		{
			// The GGUID is read from the form's record; if the form has no record, null is passed
			// on as the address id.
			GUID addressGuid = sourceForm.GetCoreDataObjectFromRecordForm()?.GGUID;

			AddressImage image = newAddressCommandParameters.BusinessCardImage;

			// The business card image is passed on as given, which may be null if it was never
			// set.
			await _createAddressFromVCardHelper.CreateLinkedBusinessCardDocument(addressGuid, image);
		}
	}
}
