/*
 * Imports a .vcf file. After checking that data object editing is available, it reads the file,
 * parses the vCard, and then either runs a card-scanner command named in the opening parameters or
 * hands the card to the helper to create a contact. The command runs fire-and-forget, so
 * ProcessFileAsync can return before it finishes. A malformed vCard shows an error dialog instead.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Storage;
using Newtonsoft.Json;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting.Value;
using DorvaLin.Core.DSL.ViewModel.Command;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Service.FileOpening
{
	[FileOpeningStrategyFor(".vcf")]
	[FileOpeningStrategyFor(".VCF")]
	public class VCardFileOpeningStrategy : IFileOpeningStrategy
	{
		private readonly IVCardParser _vCardParser;
		private readonly ICommandHandlerFactory _commandHandlerFactory;
		private readonly IDialogManager _dialogManager;
		private readonly IAvailabilitySet _availabilitySet;
		private readonly ITaskExecutor _taskExecutor;
		private readonly ICreateAddressFromVCardHelper _createAddressFromVCardHelper;

		private bool IsAvailable => _availabilitySet.DataObjectEditingAvailable;

		public VCardFileOpeningStrategy(
			IVCardParser vCardParser,
			ICommandHandlerFactory commandHandlerFactory,
			IDialogManager dialogManager,
			IAvailabilitySet availabilitySet,
			ITaskExecutor taskExecutor,
			ICreateAddressFromVCardHelper createAddressFromVCardHelper
		)
		{
			_vCardParser = vCardParser;
			_commandHandlerFactory = commandHandlerFactory;
			_dialogManager = dialogManager;
			_availabilitySet = availabilitySet;
			_taskExecutor = taskExecutor;
			_createAddressFromVCardHelper = createAddressFromVCardHelper;
		}

		public async Task ProcessFileAsync(ICrossPlatformFile crossPlatformFile, FileOpeningParameters parameters = null)
		{
			// Availability is checked before the file is read, so nothing is read while editing is
			// unavailable; the error text refers to being offline.
			if (!IsAvailable)
			{
				await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.VCardImportOfflineMessage);
				return;
			}

			string content = await crossPlatformFile.ReadStringAsync();
			// ProcessContent is synchronous and catches only MalformedVCardException, so other
			// exceptions, such as invalid JSON in the parameters, reach the caller.
			ProcessContent(content, parameters);
		}

		private void ProcessContent(string content, FileOpeningParameters parameters = null)
		{
            try
			{
				ProcessVCardContent(content, parameters);
			}
            catch (MalformedVCardException)
			{
				_dialogManager.ShowDialog(Strings.ErrorTitle, Strings.VCardImportCouldNotReadFileErrorText);
			}
		}

		private void ProcessVCardContent(string content, FileOpeningParameters parameters)
		{
			// The vCard is parsed before the parameters are examined, so a malformed card reports
			// an error even when a scanner command was given.
			VCard.VCard parsedVCard = _vCardParser.ParseVCardFromString(content);
			CardScannerOpeningParameters cardScannerOpeningParameters = ExtractCardScannerFileOpeningParameter(parameters);

			if (cardScannerOpeningParameters != null)
			{
				ExecuteCommand(cardScannerOpeningParameters.Command, cardScannerOpeningParameters, parsedVCard);
				return;
			}

			_createAddressFromVCardHelper.CreateContact(parsedVCard);
		}

		private void ExecuteCommand(string command, CardScannerOpeningParameters cardScannerOpeningParameters,
			VCard.VCard parsedVCard
		)
		{
			var parameter = new BusinessCardCommandParameters
			{
				Parameters = cardScannerOpeningParameters,
				VCard = parsedVCard
			};

			// The command task is handed to the executor's Forget and not awaited, so its failures
			// do not come back to this method.
			_taskExecutor.Forget(() =>
				_commandHandlerFactory.ExecuteOnceAsync(command, Command.ExecutionContext.EmptyCommandExecutionContext.Default, parameter));
		}

		private static CardScannerOpeningParameters ExtractCardScannerFileOpeningParameter(FileOpeningParameters parameters)
		{
			CardScannerOpeningParameters cardScannerOpeningParameters = null;

			// Null parameters or an empty string mean no scanner parameters. A JSON text of null
			// also deserializes to null, which leads to plain contact creation.
			if (!string.IsNullOrEmpty(parameters?.Parameter))
			{
				cardScannerOpeningParameters = JsonConvert.DeserializeObject<CardScannerOpeningParameters>(parameters.Parameter);
			}

			return cardScannerOpeningParameters;
		}
	}
}
