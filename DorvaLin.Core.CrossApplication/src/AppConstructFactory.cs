/*
 * Creates app constructs through the IOC container from a generic implementation type, from a
 * generic implementation type plus one constructor argument, or from an implementation Type known
 * only at run time. Failures in each overload are logged with the implementation type's full name
 * and then raised as AppConstructCreationException.
 */
using System;
using VelreRa.Logging;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.CrossApplication
{
    public class AppConstructFactory : IAppConstructFactory
    {
        private static readonly ILogger Logger = LogManager.Get<AppConstructFactory>();
        private const string MESSAGE_CREATIONERROR = "Error creating app construct of type {0}";
        /// <summary>
        /// {0} receives the implementation type's full name and {1} the requested construct type's
        /// short name.
        /// </summary>
        private const string MESSAGE_CASTERROR = "The created app construct of type {0} is not an instance of {1}";

        public TAppConstruct Create<TAppConstruct, TAppConstructImplementation>()
            where TAppConstruct : class
            where TAppConstructImplementation : class, TAppConstruct
        {
            try
            {
                // Because the implementation type is constrained to derive from TAppConstruct, the
                // result can be returned without a cast.
                return IOC.Construct<TAppConstructImplementation>();
            }
            catch (Exception ex)
            {
                var exceptionMessage = string.Format(MESSAGE_CREATIONERROR, typeof(TAppConstructImplementation).FullName);
                Logger.Error(exceptionMessage, ex);
                // The original exception stays available as the inner exception.
                throw new AppConstructCreationException(exceptionMessage, ex);
            }
        }

        public TAppConstruct Create<TAppConstruct, TAppConstructImplementation, TParam>(TParam parameter)
            where TAppConstruct : class
            where TAppConstructImplementation : class, TAppConstruct
        {
            // The parameter is handed to the implementation's constructor; failures are wrapped
            // like those of the parameterless overload.
            try
            {
                // ConstructFactory yields a one-argument delegate, which is invoked at once and
                // not kept.
                return IOC.ConstructFactory<TAppConstructImplementation, TParam>().Invoke(parameter);
            }
            catch (Exception ex)
            {
                var exceptionMessage = string.Format(MESSAGE_CREATIONERROR, typeof(TAppConstructImplementation).FullName);
                Logger.Error(exceptionMessage, ex);
                throw new AppConstructCreationException(exceptionMessage, ex);
            }
        }

        public TAppConstruct Create<TAppConstruct>(Type appConstructImplementationType)
            where TAppConstruct : class
        {
            try
            {
                TAppConstruct result = IOC.Construct<TAppConstruct>(appConstructImplementationType);
                // Here a null result becomes the cast-error message naming both types.
                if (result == null)
                {
                    throw new AppConstructCreationException(string.Format(MESSAGE_CASTERROR, appConstructImplementationType.FullName, typeof(TAppConstruct).Name));
                }

                return result;
            }
            catch (AppConstructCreationException ex)
            {
                // This catch comes before the general one, so the cast error is logged once and
                // rethrown as is rather than being wrapped a second time.
                Logger.Error(ex.Message, ex);
                throw;    
            }
            catch (Exception ex)
            {
                var exceptionMessage = string.Format(MESSAGE_CREATIONERROR, appConstructImplementationType.FullName);
                Logger.Error(exceptionMessage, ex);
                throw new AppConstructCreationException(exceptionMessage, ex);
            }
        }
    }
}
