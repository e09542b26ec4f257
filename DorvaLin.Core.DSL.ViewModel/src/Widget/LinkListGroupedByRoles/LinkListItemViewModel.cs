/*
 * Represents one linked object in a link list: the base item is built from the link's Target,
 * while the edit and remove commands hand the link itself to caller-supplied callbacks. Either
 * callback may be null; a missing edit callback makes Editable false, a missing remove callback
 * makes ReadOnly true, and the matching command then completes without doing anything.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Linking.LinkedData;
using DorvaLin.Core.Framework.Data.Summaries;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
	public class LinkListItemViewModel : MassDataListItemViewModel
	{
		private readonly Func<ICoreLink, Task> _removeLinkAction;
		private readonly Func<ICoreLink, Task> _editLinkTargetAction;

		public ILinkedCoreDataObject LinkedCoreDataObject { get; }
		
		public bool Editable => _editLinkTargetAction != null;

		public bool ReadOnly => _removeLinkAction == null;

		/// <summary>
		/// Each read of the property creates a new command instance.
		/// </summary>
		public IAsyncCommand EditTargetCommand => new AsyncCommand(EditTargetAsync);

		public IAsyncCommand RemoveTargetCommand => new AsyncCommand(RemoveTargetAsync);

		/// <summary>
		/// Leaves both callbacks null, so an item built with this constructor is read-only and not
		/// editable.
		/// </summary>
		public LinkListItemViewModel(ILinkedCoreDataObject linkedCoreDataObject, SummaryConfiguration summaryConfiguration, IImageProviders imageProviders, bool navigatesForward)
			: base(linkedCoreDataObject.Target, summaryConfiguration, imageProviders, navigatesForward)
		{
			LinkedCoreDataObject = linkedCoreDataObject;
		}

		/// <summary>
		/// Chains to the first constructor, then stores the callbacks.
		/// </summary>
		public LinkListItemViewModel(ILinkedCoreDataObject linkedCoreDataObject, SummaryConfiguration summaryConfiguration, Func<ICoreLink, Task> removeLinkAction, Func<ICoreLink, Task> editLinkTargetAction, IImageProviders imageProviders, bool navigatesForward)
			: this(linkedCoreDataObject, summaryConfiguration, imageProviders, navigatesForward)
		{
			_removeLinkAction = removeLinkAction;
			_editLinkTargetAction = editLinkTargetAction;
		}

		private async Task RemoveTargetAsync()
		{
			if (_removeLinkAction != null)
			{
				// Passes the Link rather than the displayed Target.
				await _removeLinkAction(LinkedCoreDataObject.Link);
			}
		}

		private async Task EditTargetAsync()
		{
			if (_editLinkTargetAction != null)
			{
				await _editLinkTargetAction(LinkedCoreDataObject.Link);
			}
		}
	}
}
