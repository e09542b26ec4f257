/*
 * Picks the e-mail address this field shows. It takes the first non-empty Email field in a fixed
 * order: the slot named by StandardEmailIndex, when that index is positive, then slots 1, 2, 5 and
 * 3. If all of those are empty, it falls back to the field at the raw StandardEmailIndex. That
 * fallback field may be empty, and it is null when the index is null. Tapping asks for
 * confirmation in a dialog, then hands the shown address to the messaging service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.StandardAddress
{
    public class TortaVelStandardEmailFieldViewModel
        : StandardAddressFieldViewModelBase<StandardEmailFieldWidgetDefinition>
    {
        private readonly IMessagingService _messagingService;
        private readonly IDialogManager _dialogManager;
        protected override ScriptableProperty<ColorProperty> DefinitionValueColorProperty
        {
            get { return Definition.Color; }
        }
        public override bool Tappable
        {
            get { return _messagingService.CanSendEmail; }
        }
        public override IAsyncCommand TapCommand
        {
            get { return new AsyncCommand(SendEmailAsync); }
        }

        public TortaVelStandardEmailFieldViewModel(IMainThreadDispatcher mainThreadDispatcher, IScriptEvaluatorFactory scriptEvaluatorFactory, IImageProviders imageProviders, IMessagingService messagingService, IDialogManager dialogManager)
            : base(mainThreadDispatcher, scriptEvaluatorFactory, imageProviders)
        {
            _messagingService = messagingService;
            _dialogManager = dialogManager;
        }

        /// <summary>
        /// Fallback Email slots, tried in this order after the standard slot.
        /// </summary>
        private static readonly int[] DefaultMailIndices = { 1, 2, 5, 3 };

        protected override IEnumerable<FieldName> GetDependentFieldNames()
        {
            // The dependencies are the index field and the four default slots. A slot reached only
            // through the index, such as 4, is not listed.
            yield return FieldNames.Address.StandardEmailIndex;
            foreach (var mailIndex in DefaultMailIndices)
                yield return CreateMailFieldName(mailIndex);
        }

        protected override ICoreField GetTargetField()
        {
            var preferredEmailFieldNames = GetPreferredEmailFieldNames();
            // Select is lazy, so FirstOrDefault reads fields only until it finds the first
            // non-empty one.
            var preferredEmailFields = preferredEmailFieldNames.Select(fieldName => DataObject[fieldName]);
            
            // Example: the index is 4, Email 4 is empty, Email 1 is empty and Email 2 holds an
            // address, so Email 2 is chosen.
            var emailField = preferredEmailFields.FirstOrDefault(field => !string.IsNullOrEmpty(field.GetValue<string>()));
            if (emailField == null)
            {
                var standardEmailIndex = GetStandardEmailIndex();
                // Unlike the preferred list, this does not require a positive index, so a value of
                // 0 or below is still looked up.
                if (standardEmailIndex != null)
                    emailField = DataObject[CreateMailFieldName(standardEmailIndex.Value)];
            }

            return emailField;
        }

        private IEnumerable<FieldName> GetPreferredEmailFieldNames()
        {
            var standardEmailIndex = GetStandardEmailIndex();
            // If the index is 1, 2, 5 or 3, that slot appears twice in the sequence; the second
            // check gives the same result.
            if (standardEmailIndex != null && standardEmailIndex.Value > 0)
                yield return CreateMailFieldName(standardEmailIndex.Value);
            foreach (var mailIndex in DefaultMailIndices)
                yield return CreateMailFieldName(mailIndex);
        }

        private int? GetStandardEmailIndex()
        {
            return DataObject[FieldNames.Address.StandardEmailIndex].GetValue<int?>();
        }

        private FieldName CreateMailFieldName(int index)
        {
            return FieldNames.Address.Email.Index(index);
        }

        private async Task SendEmailAsync()
        {
            // Checks again when the command runs, so nothing happens if e-mail is unavailable or
            // the field is empty.
            if (!Tappable || !HasValue)
                return;

            // Only the dialog manager and data object go to the confirmation; no field name is
            // passed.
            var confirmed = await AddressUtil.ConfirmToComposeEmailAsync(_dialogManager, DataObject);
            if (!confirmed)
                return;

            // SendEmail returns nothing awaitable, so the method ends right after handing over the
            // address.
            _messagingService.SendEmail(StringValue);
        }
    }
}
