/*
 * Declares searchable mass data that also exposes a search location and its change event.
 */
using System;

namespace DorvaLin.Core.Framework.Context.Item
{
	public interface IMassDataContextItemWithSearchLocation : IMassDataContextItemWithSearch, ICloneableContextItem
    {
        string SearchLocation { get; }

        event EventHandler SearchLocationChanged;
    }
}
