/*
 * Presents a web address field as an action item that is always enabled and visible, labelled with
 * the field's current value and described by the field's caption. Running it passes that value
 * straight to the system services to open, with no confirmation step.
 */
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Data;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions
{
	public class AddressWebActionItem : IAddressActionItem
	{
		#region Private Fields

		private readonly ISystemServices _systemServices;

		private readonly ICoreField _webAddressField;

		/// <summary>
		/// Evaluated on each access, so both the label and the opened URL reflect the field's value
		/// at that time.
		/// </summary>
		private string WebAddress => _webAddressField.GetValue<string>();

		#endregion Private Fields

		#region IAddressActionItem implementation

		public string Caption => WebAddress;

		public string Description => _webAddressField.Caption;

		public ICrossImage Icon => null;

		public string RightIcon => string.Empty;

		public ButtonStyle Style => ButtonStyle.CAPTION;

		public bool Enabled => true;

		public bool Visibility => true;

		/// <summary>
		/// Each read creates a new synchronous command bound to Execute.
		/// </summary>
		public ICommand ExecuteCommand => new SimpleCommand(Execute);

		#endregion IAddressActionItem implementation

		#region Constructors

		public AddressWebActionItem(ISystemServices systemServices, ICoreField webAddressField)
		{
			_systemServices = systemServices;
			_webAddressField = webAddressField;
		}

		#endregion Constructors

		#region Private Methods

		private void Execute()
		{
			// The value is passed as read, and nothing here checks it, so an empty or null address
			// reaches OpenUrl unchanged.
			_systemServices.OpenUrl(WebAddress);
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
