/*
 * Shares a link to the current saved data record through the system share facility. IsExecutable
 * enables the command only when a web base URI is configured and the source object is an
 * ICoreDataObject that is not new. ExecuteAsync builds the link with CreateDeepLink and passes it
 * to ISystemServices.ShareUriAsync, and it turns any exception into CommandResult.Failure after
 * logging it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.base.share")]
    public class ShareCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<ShareCommandHandler>();
        private readonly IWebConfiguration _webConfiguration;
        private readonly ISystemServices _systemServices;

        public ShareCommandHandler(IWebConfiguration webConfiguration, ISystemServices systemServices)
        {
            _webConfiguration = webConfiguration;
            _systemServices = systemServices;
        }
        
        /// <summary>
        /// Records still flagged IsNew are excluded. ExecuteAsync repeats the source object lookup,
        /// so it does not depend on this check having run first.
        /// </summary>
        protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
        {
            return base.IsExecutable(sourceForm, sourceWidget) 
                   && _webConfiguration.BaseUri != null 
                   && ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var dataObject) 
                   && !dataObject.IsNew;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var dataObject))
            {
                return CommandResult.Failure;
            }

            // CreateDeepLink runs inside the try block. An exception while building the Uri is
            // therefore logged and reported as Failure, the same as an exception from sharing.
            try
            {
                await _systemServices.ShareUriAsync(CreateDeepLink(dataObject));
                return CommandResult.Success;
            }
            catch (Exception e)
            {
                Logger.Error("Failed to share deep link to data record", e);
                return CommandResult.Failure;
            }

        }

        private Uri CreateDeepLink(ICoreDataObject dataObject)
        {
            // The relative part starts with a fragment, so resolving it against BaseUri keeps the
            // path of the base. Only the fragment is set, to the object type name followed by the
            // record's GGUID in hexadecimal form.
            return new Uri(_webConfiguration.BaseUri, $"#!type/{dataObject.ObjectTypeName}/{dataObject.GGUID.AsHexadecimal}");
        }
    }
}
