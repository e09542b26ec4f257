/*
 * Shows one email address as a tappable field, picked by the address's standard-email index. A tap
 * asks the user to confirm and then passes the field's text to the messaging service. The field
 * can be tapped only while that service reports it can send email.
 */
using System;
using System.Collections.Generic;

using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StandardAddress
{
	public class GwStandardEmailFieldViewModel : StandardAddressFieldViewModelBase<StandardEmailFieldWidgetDefinition>
	{
		private readonly IMessagingService _messagingService;
		private readonly IDialogManager _dialogManager;

		protected override ScriptableProperty<ColorProperty> DefinitionValueColorProperty => Definition.Color;
		public override bool Tappable => _messagingService.CanSendEmail;
		/// <summary>
		/// Each read of this property builds a new command around SendEmailAsync.
		/// </summary>
		public override IAsyncCommand TapCommand => new AsyncCommand(SendEmailAsync);

		public GwStandardEmailFieldViewModel(
				IMainThreadDispatcher mainThreadDispatcher,
				IScriptEvaluatorFactory scriptEvaluatorFactory,
				IImageProviders imageProviders,
				IMessagingService messagingService,
				IDialogManager dialogManager
		)
				: base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
		{
			_messagingService = messagingService;
			_dialogManager = dialogManager;
		}

		protected override IEnumerable<FieldName> GetDependentFieldNames()
		{
			yield return FieldNames.Address.StandardEmailIndex;
		}

		protected override ICoreField GetTargetField()
		{
			int? standardEmailIndex = DataObject[FieldNames.Address.StandardEmailIndex].GetValue<int?>();

			// An index that is missing, zero or negative means no standard email is chosen, so the
			// field has no target. An index of 2, for example, resolves to the email field at
			// index 2.
			if (standardEmailIndex == null || standardEmailIndex <= 0)
			{
				return null;
			}

			return DataObject[FieldNames.Address.Email.Index(standardEmailIndex.Value)];
		}

		private async Task SendEmailAsync()
		{
			// Tappable is checked again because the command can be run directly. The && stops
			// early, so the confirmation dialog only appears when the field has a value.
			if (Tappable && HasValue && await AddressUtil.ConfirmToComposeEmailAsync(_dialogManager, DataObject))
			{
				_messagingService.SendEmail(StringValue);
			}
		}
	}
}
