/*
 * Makes a phone-number string field tappable. The tap command dials the field's value through the
 * phone call service, but only if that service can make calls. For address objects, the user must
 * first confirm through a dialog that also receives the field name. Tappable mirrors the service
 * capability on each read.
 */
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using DorvaLin.Core.Framework.Widget.View;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    [UseAssociatedViewForAllSubclassesOf(typeof(IFieldWithHyperlinkValueViewModel))]
    public class PhoneFieldViewModel : StringFieldViewModel, IFieldWithHyperlinkValueViewModel
    {
        #region members

        private readonly IPhoneCallService _phoneCallService;
        private readonly IDialogManager _dialogManager;

        #endregion

        #region constructors

        public PhoneFieldViewModel(
            IPhoneCallService phoneCallService,
            IMainThreadDispatcher mainThreadDispatcher,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IImageProviders imageProviders,
            IScriptEvaluatorFactory scriptEvaluatorFactory,
            IDialogManager dialogManager)
            : base(mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _phoneCallService = phoneCallService;
            _dialogManager = dialogManager;
        }

        #endregion

        #region interface

        async Task DialNumberAsync()
        {
            // The capability is checked again when the command runs, not only when Tappable is
            // read.
            if (!_phoneCallService.CanMakePhoneCall)
            {
                return;
            }  

            if (DataObject.ObjectTypeName == ObjectTypeNames.Address)
            {
                // The object and the field name are both handed to the confirmation. A false
                // result ends the method without placing a call.
                var confirmedSns =
                    await AddressUtil.ConfirmToMakePhoneCallAsync(_dialogManager, DataObject, Field.FieldName);
                if (!confirmedSns)
                {
                    return;
                }
            }

            // Value is read here, after any awaited dialog, and passed along with the bound
            // object.
            await _phoneCallService.CallAsync(Value, DataObject);
        }

        #region HyperlinkValueViewModel

        public bool Tappable => _phoneCallService.CanMakePhoneCall;

        /// <summary>
        /// Each read of this property builds a new command wrapping DialNumberAsync.
        /// </summary>
        public IAsyncCommand TapCommand => new AsyncCommand(DialNumberAsync);

        #region overrides

        protected override bool IsEmptyValue(string value)
        {
            // Null and the empty string count as empty in addition to whatever the base treats as
            // empty.
            return base.IsEmptyValue(value) || string.IsNullOrEmpty(value);
        }

        #endregion

        #endregion

        #endregion
    }
}
