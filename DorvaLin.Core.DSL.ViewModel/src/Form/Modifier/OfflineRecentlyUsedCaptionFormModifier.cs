/*
 * When the availability set asks for it, puts the offline caption on a search form's recently used
 * entries. The name of the definition's first context entry whose item is a last-used mass data
 * definition is looked up, along with the first last-used context item in the live context. The
 * caption goes on that item and on the mass data viewer whose data source names the entry.
 */
using System.Linq;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Form.Modifier
{
	/// <summary>
	///     If offline availability mode is enabled, this modifier sets all caption for last used offline entries
	/// </summary>
	[FormModifier]
	public class OfflineRecentlyUsedCaptionFormModifier : FormModifier
	{
		private readonly IAvailabilitySet _availabilitySet;

		public OfflineRecentlyUsedCaptionFormModifier(IAvailabilitySet availabilitySet)
		{
			_availabilitySet = availabilitySet;
		}

		#region Overrides of FormModifier

		/// <inheritdoc />
		public override void OnAfterFormCreated(IFormViewModel formViewModel)
		{
			if (!formViewModel.IsSearchForm() || !_availabilitySet.RecentlyUsedOfflineCaptionNeeded)
			{
				return;
			}

			// The entry name is needed because list widgets refer to their data source by context
			// item name, not by the item object.
			var lastUsedContextItemName = formViewModel.Definition.Context.Entries
				?.Where(contextEntryDefinition => contextEntryDefinition.Item is LastUsedMassDataContextItemDefinition)
				.FirstOrDefault()?.Name;
			var lastUsedContextItem = formViewModel.Context.GetContextItemsOfType<LastUsedMassDataContextItem>().FirstOrDefault();

			// Both the name and the item must exist before anything changes. Otherwise neither
			// caption is set.
			if (string.IsNullOrEmpty(lastUsedContextItemName)
			    || lastUsedContextItem == null)
			{
				return;
			}

			lastUsedContextItem.Caption = Strings.LastUsedOfflineCaption;

			var listWidget = formViewModel.FindWidgetByCondition(widget => IsListWidgetAttachedToDataSource(widget, lastUsedContextItemName)) as
				MassDataViewerViewModel;

			if (listWidget == null)
			{
				return;
			}

			listWidget.Caption = Strings.LastUsedOfflineCaption;
		}

		private bool IsListWidgetAttachedToDataSource(IWidgetViewModel widget, string contextItemName)
		{
			var listWidget = widget as MassDataViewerViewModel;

			if (listWidget == null)
			{
				return false;
			}

			// A widget whose definition is not a mass data viewer definition, or that has no data
			// source, yields null here. The name is non-empty at this point, so such widgets never
			// match.
			return (listWidget.BaseDefinition as IMassDataViewerDefinition)?.DataSource?.ContextItemName == contextItemName;
		}

		#endregion
	}
}
