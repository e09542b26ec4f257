using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.Data.Context.Items
{
	/// <summary>
	/// Represents an unavailable script data context item (i.e. no script data 
	/// source that exists right now)
	/// </summary>
	internal class UnavailableScriptDataContextItem : IScriptDataContextItem
	{
		/// <summary>
		/// The variable name of this data context item
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Determines whether the data context item is available.
		/// This always returns false for this type.
		/// </summary>
		public bool Available => false;

		/// <summary>
		/// Creates a new <see cref="DorvaLin.Core.Framework.Scripting.Data.Context.Items.UnavailableScriptDataContextItem"/>
		/// object
		/// </summary>
		/// <param name="name">The variable name</param>
		public UnavailableScriptDataContextItem(string name)
		{
			// The name is kept exactly as given, without validation, so a null or empty name is
			// stored unchanged.
			Name = name;
		}

		/// <summary>
		/// Always yields null whatever options provider is passed, so callers should check
		/// Available or handle a null script object.
		/// </summary>
		public ScriptObjectBase CreateScriptObject(IScriptExecutionOptionsProvider scriptExecutionOptionsProvider)
		{
			return null;
		}

		/// <summary>
		/// Disposes this object. Since this object does not use any unmanaged resources,
		/// this does nothing.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
