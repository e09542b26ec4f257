/*
 * Shared logic for commands that create an address from a parsed vCard. Definition picks the
 * command ID from the company flag and from whether a parent company was set. Parameters asks the
 * subclass for a fresh parameters object and fills it with the vCard's field values, images and
 * parent company. SetParentCompanyCoreDataObject has to run before Definition or Parameters is
 * read, or the contact-person command and the field filtering do not apply.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
	public abstract class VCardAddressCommandBase : IVCardAddressCommand
	{
		private readonly bool _isCompany;
		protected readonly VCard.VCard ParsedVCard;
		protected readonly IObjectTypeDefinitionRepository ObjectTypeDefinitionRepository;
		private ICoreDataObject _parentCompanyCoreDataObject;

		protected VCardAddressCommandBase(
			VCard.VCard parsedVCard,
			bool isCompany,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository
		)
		{
			_isCompany = isCompany;
			ObjectTypeDefinitionRepository = objectTypeDefinitionRepository;
			ParsedVCard = parsedVCard;
		}

		/// <summary>
		/// The company flag takes precedence: when it is true, the company command is used even if
		/// a parent was set. Otherwise a parent switches from the contact command to the
		/// contact-person command.
		/// </summary>
		public CommandDefinition Definition
		{
			get
			{
				if (_isCompany)
				{
					return CompanyCommand;
				}

				return _parentCompanyCoreDataObject == null ? ContactCommand : ContactPersonCommand;
			}
		}

		public CommandParameters Parameters
		{
			get
			{
				CommandParameters commandParameters = CreateCommandParameters();
				// The cast yields null if the subclass returns parameters that do not implement
				// INewAddressCommandParameters, and InitializeWithDefaultValues dereferences it
				// without a check, so subclasses must return such a type.
				InitializeWithDefaultValues(commandParameters as INewAddressCommandParameters);
				return commandParameters;
			}
		}

		protected abstract string CompanyCommand { get; }
		protected abstract string ContactCommand { get; }
		protected abstract string ContactPersonCommand { get; }

		protected abstract CommandParameters CreateCommandParameters();

		public void SetParentCompanyCoreDataObject(ICoreDataObject coreDataObject)
		{
			_parentCompanyCoreDataObject = coreDataObject;
		}

		private void InitializeWithDefaultValues(INewAddressCommandParameters parameters)
		{
			parameters.InitialFieldValues = InitialFieldValues();
			parameters.ProfileImage = ParsedVCard.ProfileImage;
			parameters.BusinessCardImage = ParsedVCard.BusinessCardImage;
			// Set to true on every call, replacing any value the subclass gave.
			parameters.OpenAfterSaving = true;
			parameters.ParentCompanyDataObject = _parentCompanyCoreDataObject;
		}

		/// <summary>
		/// Without a parent, the vCard's own dictionary is returned, not a copy. With a parent, a
		/// new dictionary is built without the fields that the parent's type definition marks as
		/// synchronized: if the parent type marks a field as synchronized, the vCard value for that
		/// field is dropped.
		/// </summary>
		private Dictionary<FieldName, object> InitialFieldValues()
		{
			if (_parentCompanyCoreDataObject == null)
			{
				return ParsedVCard.Fields;
			}

			ObjectTypeDefinition objectTypeDefinition =
				ObjectTypeDefinitionRepository.ResolveByObjectType(_parentCompanyCoreDataObject.ObjectType);

			List<FieldName> fieldsToSync = objectTypeDefinition.Fields
				.Where(field => field.Value.AddressFieldRelation?.Synchronized ?? false)
				.Select(field => field.Key).ToList();

			return ParsedVCard.Fields.Where(pair => !fieldsToSync.Contains(pair.Key))
				.ToDictionary(pair => pair.Key, pair => pair.Value);
		}
	}
}
