/*
 * Parses protocol calls and passes each to the handler class registered for its call type. A
 * regular expression splits a call into a type, slash-separated path parts and an
 * ampersand-separated query, and each piece is unescaped. HandleCall returns at once and hands the
 * work to the task executor. Parse failures and missing handlers are only logged, and empty calls
 * or empty types end without a trace. An exception thrown by a handler is logged and shown in an
 * error dialog. RequiresSession reuses the parsing to read the session flag from the handler's
 * attribute without creating the handler.
 */
using VelreRa.Extensions;
using VelreRa.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Features.ProtocolActivation
{
    public class ProtocolHandlerService : IProtocolHandlerService
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;

        private readonly IAppConstructFactory _appConstructFactory;

        private readonly IDialogManager _dialogManager;

        private readonly ITaskExecutor _taskExecutor;

        /// <summary>
        /// RegEx to decompose a protocol call into its specific parts.
        /// </summary>
        /// <remarks>
        /// The following entries are expected: a colon ':' sign followed by a string followed by the call parameter.
        /// After everything there is a query string, which is allowed to be empty.
        /// 
        /// Examples.
        /// dorvalin:// => type=string.Empty, parts = {string.Empty}, parameters = new empty dictionary.
        /// dorvalin://#!app/test1/test2#?query1=value1&amp;query2=value2 => type="app", parts ={test1,test2}, parameters = {{query1, value1},{query2,value2}}
        /// </remarks>
        private static readonly Regex ProtocolCallRegex = new Regex(@"^\/*(?:\#\!)?(?'type'\w*)(?:\/(?'parts'[^?]*))?(?:\?(?'params'.*))?$");

        internal ILogger Logger = LogManager.Get<ProtocolHandlerService>();

        public ProtocolHandlerService(IAppConstructTypeResolver appConstructTypeResolver,
                                      IAppConstructFactory appConstructFactory,
                                      IDialogManager dialogManager,
                                      ITaskExecutor taskExecutor)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
            _dialogManager = dialogManager;
            _taskExecutor = taskExecutor;
        }

        public bool RequiresSession(string protocolCall)
        {

            // A call that cannot be parsed, has an empty type or has no registered handler is
            // reported as not needing a session.
            if (!TryDecomposeProtocolCall(protocolCall,
                                          out string callType,
                                          out _,
                                          out _))
            {
                return false;
            }

            return !string.IsNullOrEmpty(callType) && 
                   _appConstructTypeResolver.TryGetAppConstructAttributeWithId(callType, out ProtocolHandlerAttribute attribute) &&
                   attribute.RequiresSession;
        }

        public void HandleCall(string protocolCall)
        {
            // The caller gets control back before the call is handled and cannot observe the
            // outcome; handler exceptions are caught inside HandleAsync.
            _taskExecutor.Forget(() => HandleAsync(protocolCall));
        }

        internal async Task HandleAsync(string protocolCall)
        {
            if (string.IsNullOrEmpty(protocolCall))
            {
                return;
            }

            if (!TryDecomposeProtocolCall(protocolCall,
                                          out string callType,
                                          out IReadOnlyCollection<string> callParameters,
                                          out IReadOnlyDictionary<string, string> queryParameters))
            {
                LogError($"Failed parsing protocol call \"{protocolCall}\".");

                return;
            }

            // A call with an empty type, such as "/" or "#!", parses successfully but is ignored
            // without logging.
            if (string.IsNullOrEmpty(callType))
            {
                return;
            }

            if (!TryCreateProtocolHandler(callType, out IProtocolHandler protocolHandler))
            {
                LogError($"Protocol handler for \"{callType}\" was not found.");

                return;
            }

            try
            {
                // Only the handler's own work is inside the try, so the earlier failures are
                // logged without a dialog.
                await protocolHandler.HandleCallAsync(callParameters, queryParameters);
            }
            catch (Exception ex)
            {
                DisplayError($"Protocol call \"{protocolCall}\" failed.", ex);
            }
        }

        private bool TryDecomposeProtocolCall(string protocolCall,
                                              out string protocolCallType,
                                              out IReadOnlyCollection<string> parts,
                                              out IReadOnlyDictionary<string, string> parameters)
        {
            // The outputs are assigned up front because out parameters must be set on every return
            // path, including the false ones.
            protocolCallType = null;
            parts = null;
            parameters = null;

            if (string.IsNullOrEmpty(protocolCall))
            {
                return false;
            }

            // The pattern allows leading slashes and an optional "#!" and takes word characters as
            // the type. Everything after the next '/' up to the first '?' becomes the parts, and
            // the rest becomes the query. For "/type/T/new?subtype=company" this gives type
            // "type", parts "T/new" and query "subtype=company". A type containing a non-word
            // character such as '-' fails the whole match.
            Match protocolCallMatch = ProtocolCallRegex.Match(protocolCall);
            if (!protocolCallMatch.Success)
            {
                return false;
            }

            // A group that did not take part in the match has an empty Value, so a call like "app"
            // yields no parts and an empty parameter dictionary.
            protocolCallType = DecomposeCallType(protocolCallMatch.Groups["type"]);
            parts = DecomposeParts(protocolCallMatch.Groups["parts"]);
            parameters = DecomposeParameters(protocolCallMatch.Groups["params"]);

            return true;
        }

        private string DecomposeCallType(Group typeGroup)
        {
            return Unescape(typeGroup?.Value ?? string.Empty);
        }

        private string[] DecomposeParts(Group partsGroup)
        {
            // Splitting happens before unescaping, so an encoded slash "%2F" stays inside its
            // part. Empty segments are dropped, so "a//b/" gives {"a", "b"}.
            return partsGroup.Value
                             .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                                  .Select(Unescape)
                                  .ToArray();
        }

        private IReadOnlyDictionary<string, string> DecomposeParameters(Group parametersGroup)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            // For "a=1&b&c=2=3&=x&a=4" the result is a="4" and b="". A key without '=' gets an
            // empty value, a piece with more than one '=' is left out, an empty key is skipped,
            // and a repeated key keeps its last value.
            foreach (string parameterString in parametersGroup.Value.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = parameterString.Split('=');
                if (keyValue.Length < 1)
                {
                    continue;
                }

                string key = Unescape(keyValue[0]);
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                if (keyValue.Length == 1)
                {
                    parameters[key] = string.Empty;
                }
                else if (keyValue.Length == 2)
                {
                    string value = Unescape(keyValue[1]);
                    parameters[key] = value;
                }
            }

            return parameters;
        }

        private string Unescape(string escapedString)
        {
            // If unescaping throws, the text is returned exactly as it came in, with '+' not
            // turned into a space.
            try
            {
                // '+' is turned into a space before unescaping, so "a%2Bb" keeps its plus sign.
                return Uri.UnescapeDataString(escapedString
                          .Replace("+", " "));
            }
            catch (Exception)
            {
                return escapedString;
            }

        }

        private bool TryCreateProtocolHandler(string handlerType, out IProtocolHandler protocolHandler)
        {
            protocolHandler = null;

            if (string.IsNullOrEmpty(handlerType))
            {
                return false;
            }

            // The handler class is found by matching the call type against the IDs of
            // ProtocolHandlerAttribute classes. A null instance from the factory is also reported
            // as not found.
            if (!_appConstructTypeResolver.TryGetAppConstructTypeWithId<ProtocolHandlerAttribute>(handlerType, out Type handlerTypeType))
            {
                return false;
            }

            protocolHandler = _appConstructFactory.Create<IProtocolHandler>(handlerTypeType);

            return protocolHandler != null;
        }

        private void DisplayError(string logMessage, Exception exception = null)
        {
            if (exception != null)
            {
                Logger.Error(logMessage, exception);
            }
            else
            {
                Logger.Error(logMessage);
            }

            // Only a ProtocolHandlerException can supply the dialog text. Other exceptions, or one
            // without a message, show the generic unknown-error text under the error title.
            string dialogMessage = (exception as ProtocolHandlerException)?.ErrorMessageToDisplay;

            if (string.IsNullOrEmpty(dialogMessage))
            {
                dialogMessage = Strings.ErrorMessageUnknownError;
            }

            _dialogManager.ShowDialog(Strings.ErrorTitle, dialogMessage);
        }

        private void LogError(string logMessage)
        {
            Logger.Error(logMessage);
        }
    }
}
