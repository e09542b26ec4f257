using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Command
{
	/// <summary>
	/// Attribute that can be used to associate a <see cref="CommandHandler"/> implementation
	/// with the command id it handles.
	/// Note that the attributed type should derive from <see cref="CommandHandler"/>.
	/// </summary>
	public class HandlerForCommandAttribute : AppConstructWithIdAttribute
	{
		/// <summary>
		/// Construct a <see cref="HandlerForCommandAttribute"/> upon the id of the handled command.
		/// </summary>
		/// <param name="commandId">Id of the command handled by this {@link CommandHandler} implementation.</param>
		public HandlerForCommandAttribute(string commandId) : base(commandId)
		{
		}
	}
}
