/*
 * Builds app construct instances from implementation types through the IOC container and turns any
 * construction failure into a logged AppConstructCreationException. The first overload constructs
 * directly. The other two pass a construction delegate to the private helper, which also rejects a
 * null result.
 */
using System;
using VelreRa.Logging;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.CrossApp.Core.Services
{
	public class AppConstructFactory : IAppConstructFactory
	{
		/// <summary>
		/// Format slot {0} receives the implementation type's full name.
		/// </summary>
		private const string MESSAGE_CREATIONERROR = "Error creating app construct of type {0}";

		/// <summary>
		/// {0} is the implementation type's full name and {1} is the requested type's short Name,
		/// not its FullName.
		/// </summary>
		private const string MESSAGE_CASTERROR = "The created app construct of type {0} is not an instance of {1}";

		private static readonly ILogger Logger = LogManager.Get<AppConstructFactory>();

		/// <summary>
		/// Erstellt anhand eines Typs eine App Construct Instanz
		/// </summary>
		/// <exception cref="AppConstructCreationException"></exception>
		public TAppConstruct Create<TAppConstruct, TAppConstructImplementation>()
			where TAppConstruct : class
			where TAppConstructImplementation : class, TAppConstruct
		{
			try
			{
				// Unlike the helper-based overloads, this path does not check the constructed
				// instance for null.
				return IOC.Construct<TAppConstructImplementation>();
			}
			catch (Exception e)
			{
				string message = string.Format(MESSAGE_CREATIONERROR, typeof(TAppConstructImplementation).FullName);
				Logger.Error(message, e);
				// The original exception is kept as InnerException; e.g. a failing type Foo in
				// namespace A.B gives the message "Error creating app construct of type A.B.Foo".
				throw new AppConstructCreationException(message, e);
			}
		}

		/// <summary>
		/// Erstellt anhand eines Typs eine App Construct Instanz
		/// </summary>
		/// <exception cref="AppConstructCreationException"></exception>
		public TAppConstruct Create<TAppConstruct>(System.Type appConstructImplementationType) where TAppConstruct : class
		{
			// The runtime type goes to the delegate, which builds from it, and to the helper,
			// which uses it only for error messages.
			return Create<TAppConstruct>(appConstructImplementationType, () => IOC.Construct<TAppConstruct>(appConstructImplementationType));
		}

		/// <summary>
		/// Erstellt anhand eines Typs eine App Construct Instanz, uebergibt im Konstruktor den Parameter im generischen TParam
		/// </summary>
		/// <exception cref="AppConstructCreationException"></exception>
		public TAppConstruct Create<TAppConstruct, TAppConstructImplementation, TParam>(
			TParam parameter) where TAppConstruct : class
									where TAppConstructImplementation : class, TAppConstruct
		{
			// The helper is instantiated with the implementation type, so its null-result message
			// names TAppConstructImplementation; the result converts implicitly to TAppConstruct
			// through the generic constraint, and the container's factory receives the parameter.
			return Create<TAppConstructImplementation>(typeof(TAppConstructImplementation), () => IOC.ConstructFactory<TAppConstructImplementation, TParam>().Invoke(parameter));
		}

		/// <summary>
		/// Erstellt anhand eines Typs eine App Construct Instanz
		/// </summary>
		private TAppConstruct Create<TAppConstruct>(System.Type appConstructImplementationType, Func<TAppConstruct> constructAction)
		{
			try
			{
				TAppConstruct appConstructImplementation = constructAction();

				// A null result is reported with the cast-error message instead of being returned.
				if (appConstructImplementation == null)
				{
					throw new AppConstructCreationException(
						string.Format(MESSAGE_CASTERROR,
							appConstructImplementationType.FullName,
							typeof(TAppConstruct).Name));
				}

				return appConstructImplementation;
			}
			catch (AppConstructCreationException e)
			{
				// This handler comes before the general one, so the null-result exception is
				// logged once and rethrown as is rather than wrapped a second time.
				Logger.Error(e.Message, e);
				throw;
			}
			catch (Exception e)
			{
				string message = string.Format(MESSAGE_CREATIONERROR, appConstructImplementationType.FullName);
				Logger.Error(message, e);
				throw new AppConstructCreationException(message, e);
			}
		}
	}
}
