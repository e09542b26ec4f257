/*
 * Exposes a fixed, caller-supplied set of data objects as mass data instead of loading it: the
 * constructor wraps the objects in CoreMassData, installs it with ReplaceMassData, selects the
 * given object and sets a summary configuration. LoadMassDataAsync completes without fetching
 * anything. An explicitly passed summary configuration wins; otherwise one is built from the
 * selected object's type definition, and if no type definition can be found the inherited
 * configuration is left untouched.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Context.Item
{
	using Framework.Data;
	using Framework.Data.Summaries;

	public sealed class DataObjectWithCustomMassDataContextItem : MassDataContextItem
	{
		//------------------------------------------------------------
		public DataObjectWithCustomMassDataContextItem(IEnumerable<ICoreDataObject> coreDataObjects, ICoreDataObject selectedCoreDataObject, SummaryConfiguration summaryConfiguration = null)
			: base(null)
		{
			var massData = new CoreMassData(coreDataObjects);
			ReplaceMassData(massData);
			SelectDataObjectAsync(selectedCoreDataObject);

			// The explicit argument is used as given; otherwise a configuration is derived from
			// the objects.
			SummaryConfiguration resolvedSummaryConfiguration = summaryConfiguration ?? ResolveSummaryConfiguration(massData.Objects, selectedCoreDataObject);
			if (resolvedSummaryConfiguration != null)
			{
				SummaryConfiguration = resolvedSummaryConfiguration;
			}
		}

		//------------------------------------------------------------
		protected override async Task LoadMassDataAsync()
		{
			// provide awaitable nop
			await Task.FromResult<object>(null);
		}

		//------------------------------------------------------------
		private static SummaryConfiguration ResolveSummaryConfiguration(IEnumerable<ICoreDataObject> coreDataObjects, ICoreDataObject selectedCoreDataObject)
		{
			// The selected object's type takes precedence; e.g. with selected == null and objects
			// [null, A, B], nulls and null definitions are skipped and A's definition is used.
			IObjectTypeDefinition selectedObjectTypeDefinition = selectedCoreDataObject?.ObjectTypeDefinition ??
			                                                     coreDataObjects.Select(coreDataObject => coreDataObject?.ObjectTypeDefinition).NotNull().FirstOrDefault();
			if (selectedObjectTypeDefinition == null)
			{
				// Reached for an empty list, or one whose objects all have no type definition.
				return null;
			}

			return SummaryConfiguration.Create(selectedObjectTypeDefinition);
		}
	}
}
