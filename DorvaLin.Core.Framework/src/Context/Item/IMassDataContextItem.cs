/*
 * Declares a mass data item with summary and column configurations, a caption, a loaded state, and
 * the mass data with its change event. The selected data object can be set asynchronously or
 * reset. It also has a message with a change event, asynchronous column initialization and a
 * reset. Change checks are inherited from the manual change detection interface.
 */
using DorvaLin.Core.Framework.Data.Summaries;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItem : IContextItemWithManualChangeDetection
    {
        SummaryConfiguration SummaryConfiguration { get; }

        IReadOnlyList<ColumnConfiguration> ColumnConfigurations { get; }

        string Caption { get; }

		event EventHandler CaptionChanged;

        bool Loaded { get; }

		ICoreMassData MassData { get; }

        event MassDataChangedEventHandler MassDataChanged;

		Task SelectDataObjectAsync(ICoreDataObject coreDataObject);

		void ResetDataObjectSelection();

        Task InitializeColumnsAsync();

		ICoreDataObject SelectedDataObject { get; }

        MassDataMessage Message { get; }

        event EventHandler MessageChanged;

        void Reset();
    }
}
