/*
 * Presents one phone number of an address record as an action item, labelled with the number and
 * described by the field's caption. Running it asks the user to confirm through the dialog manager
 * and, only on confirmation, places the call through the phone call service with the address
 * record passed along. The item is enabled only while the phone call service reports that calls
 * can be made.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.DSL.ViewModel.Service.PhoneCall;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
	public class AddressPhoneActionItem : IAddressActionItem
	{
		#region Private Fields

		private readonly IPhoneCallService _phoneCallService;

		private readonly ICoreField _phoneNumberField;

		private readonly IDialogManager _dialogManager;

		private ICoreDataObject _addressRecord;

		/// <summary>
		/// Read from the field on every access, so Caption and the dialled number follow later
		/// changes to the field rather than a value captured at construction.
		/// </summary>
		private string PhoneNumber => _phoneNumberField.GetValue<string>();

		#endregion Private Fields

		#region IAddressActionItem implementation

		public string Caption => PhoneNumber;

		public string Description => _phoneNumberField.Caption;

		public ICrossImage Icon => null;

		public string RightIcon => string.Empty;

		public ButtonStyle Style => ButtonStyle.CAPTION;

		public bool Enabled => _phoneCallService.CanMakePhoneCall;

		public bool Visibility => true;

		/// <summary>
		/// Each read of this property builds a new command wrapping ExecuteAsync.
		/// </summary>
		public ICommand ExecuteCommand => new AsyncCommand(ExecuteAsync);

		#endregion IAddressActionItem implementation

		#region Constructors

		public AddressPhoneActionItem(IPhoneCallService phoneCallService, IDialogManager dialogManager, ICoreDataObject addressRecord, ICoreField phoneNumberField)
		{
			_phoneCallService = phoneCallService;
			_dialogManager = dialogManager;
			_addressRecord = addressRecord;
			_phoneNumberField = phoneNumberField;
		}

		#endregion Constructors
		
		#region Private Methods

		private async Task ExecuteAsync()
		{
			// The confirmation receives the record and the field's name, not its value; a false
			// result ends the method without any call.
			var userConfirmation = await AddressUtil.ConfirmToMakePhoneCallAsync(_dialogManager, _addressRecord, _phoneNumberField.FieldName);

			if (userConfirmation)
			{
				// PhoneNumber is read again here, after the dialog closes, so the number dialled
				// is the field's value at that moment.
				await _phoneCallService.CallAsync(PhoneNumber, _addressRecord);
			}
		}

		#endregion Private Methods

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion INotifyPropertyChanged implementation
	}
}
