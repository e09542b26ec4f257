/*
 * Abstract list entry whose caption, description, icon and optional command are fixed in the
 * constructor.
 */
using System.Windows.Input;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
	public abstract class CustomListItemViewModel : MassDataListItemViewModel
	{
		public override string Caption { get; }

		public override string Description { get; }

		public override ICommand CustomCommand { get; }

		protected CustomListItemViewModel(string caption, string description = "", ICrossImage icon = null, ICommand customCommand = null, bool navigatesForward = true)
			: base(null, null, null, navigatesForward && customCommand != null)
		{
			this.Caption = caption;
			this.Description = description;
			this.Icon = icon;
			this.CustomCommand = customCommand;
		}
	}
}
