using DorvaLin.Core.Framework.Command.Parameter;

namespace DorvaLin.Core.Framework.Command.Handler
{
	/// <summary>
	/// <para>
	/// Represents an app command handler scoped upon a specific parameters type.
	/// The <see cref="CommandParameters"/> instance as passed to the <see cref="SetState"/> method
	/// will be cast to the specific <see cref="CommandParameters"/> type as specified by the
	/// <typeparamref name="TCommandParameters"/> type argument.
	/// </para>
	/// </summary>
	/// <typeparam name="TCommandParameters"><see cref="CommandParameters"/> type scoping the context of this command handler type.
	/// This also determines the parameters type that the encapsulated <see cref="CommandParameters"/> instance
	/// will be cast to.</typeparam>
	public abstract class CommandHandler<TCommandParameters> : CommandHandler where TCommandParameters : CommandParameters
	{
		/// <summary>
		/// Get the specifically typed command parameters object.
		/// This may return a null value, as the value of <see cref="CommandHandler.Parameters"/> is not a
		/// required constructor parameter.
		/// Derived classes are advised to always check for a null value of <see cref="Parameters"/> before
		/// operating upon the returned parameters object.
		/// </summary>
		public new TCommandParameters Parameters => base.Parameters as TCommandParameters;

		/// <summary>
		/// Sealed so the fallback to defaults always runs after the base has stored the parameters.
		/// </summary>
		internal sealed override void SetState(ICommandExecutionContext executionContext,
			CommandParameters parameters)
		{
			base.SetState(executionContext, parameters);
			// Parameters is null both when none were supplied and when they have a different type;
			// either case gets the defaults.
			if (Parameters == null)
			{
				base.Parameters = CreateDefaultParameters();
			}
		}

		/// <summary>
		/// Returns null unless overridden, in which case Parameters stays null after SetState.
		/// </summary>
		protected virtual TCommandParameters CreateDefaultParameters()
		{
			return default(TCommandParameters);
		}
	}
}
