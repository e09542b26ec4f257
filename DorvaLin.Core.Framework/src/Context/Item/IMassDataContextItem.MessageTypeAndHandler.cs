namespace DorvaLin.Core.Framework.Context.Item
{
	/// <summary>
	/// Message type for mass data context items;
	/// note that messages are only passed to the client if the ContextProcessor fails to load the item!
	/// </summary>
	public enum MassDataMessageType
	{
		/// <summary>
		/// Doesn't affect the item state, so that ContextProcessor won't show an error if the item is empty
		/// </summary>
		None,

		/// <summary>
		/// Displayed in Audit.Log.Mobile.Info
		/// </summary>
		Plain,

		/// <summary>
		/// Displayed in Trace.Log.Mobile.Info
		/// </summary>
		Info
	}

	/// <summary>
	/// Handler for changes of mass data; the sender is the item whose data changed.
	/// </summary>
	public delegate void MassDataChangedEventHandler(IMassDataContextItem sender, MassDataChangedEventArgs eventArgs);
}
