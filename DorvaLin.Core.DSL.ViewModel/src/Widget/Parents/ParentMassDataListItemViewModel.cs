/*
 * A mass-data list row for a data object that never navigates on selection and exposes the
 * supplied command as its CustomCommand instead.
 */
using System.Windows.Input;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.ViewModel.Service.ImageLoading;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents
{
	public class ParentMassDataListItemViewModel : MassDataListItemViewModel
	{
		public override ICommand CustomCommand { get; }
		public override bool IsNavigatable => false;

		public ParentMassDataListItemViewModel(ICoreDataObject dataObject, ListSummary listSummary, SimpleCommand<ICoreDataObject> customCommand, IImageLoaderProvider imageLoaderProvider) : base(dataObject, listSummary, imageLoaderProvider)
		{
			CustomCommand = customCommand;
		}
	}
}
